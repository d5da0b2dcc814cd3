/*
 * Handles clicks on the brain navigation row: the play button, the sequence node, the loop node
 * and the effect nodes. Each click passes guards on UI visibility, game mode and playback. It then
 * starts a coroutine that closes the other panels, waits out DOTween animation times and opens the
 * chosen one. The static transitioning flag is shared by every node, so while one coroutine is
 * running, other opening coroutines stop at their guard.
 */
using UnityEngine;

public class BrainNavNode : ObjectInputManager
{
    public BrainNav.Nodes node;

    public Transform myTransform;
    public GameObject myGameObject;

    public BrainEffectSphere sphere;

    bool loadingLevel;

    /// <summary>
    /// Cached once from BrainNav's animationTime; a later change to animationTime is not picked up.
    /// </summary>
    WaitForSeconds animationTimeWait, doubleAnimationTimeWait;
    /// <summary>
    /// Cleared whenever any node is enabled, which also releases it after the create-mode level
    /// load leaves it set.
    /// </summary>
    static bool transitioning;

    void Awake()
    {
        myTransform = transform;
        myGameObject = gameObject;
        if (node == BrainNav.Nodes.Effects) sphere = myTransform.GetChild(0).GetComponent<BrainEffectSphere>();
        animationTimeWait = new WaitForSeconds(BrainNav.singleton.animationTime);
        doubleAnimationTimeWait = new WaitForSeconds(2f * BrainNav.singleton.animationTime);
    }

    void OnEnable()
    {
        transitioning = false;
        OnClick += Clicked;
    }

    void OnDisable()
    {
        OnClick -= Clicked;
    }

    public void Clicked(TouchableObject sender)
    {
        if (BrainManager.singleton.uiRoot.activeInHierarchy == false)
        {
            return;
        }

        Utils.GlobalUtils.DebugLog("BRAIN NAV NODE CLICKED " + node.ToString());
        // Regardless of create or play
        // Clicked Play button
        if (node == BrainNav.Nodes.PlayButton) {
            // Play works in every mode. Once playback is running and the sequence is closed, the
            // sequence view is reopened.
            BrainManager.singleton.playAllLoops = true;
            BrainManager.singleton.ToggleAudio();
            BrainNav.singleton.ResetPositions();
            BrainNav.singleton.loopSphere.Close();

            if(BrainManager.singleton.stopped == false && BrainSeq.singleton.isOpen == false)
            {
                StartCoroutine(waitAndOpenSeq());
            }
        }

        // Apart from play, navigation only works in create mode while playback is stopped.
        if (GameManager.singleton.currentGameMode != GameModes.create || BrainManager.singleton.stopped == false)
        {
            // can't navigate to another loop
            return;
        }

        if (node != BrainNav.Nodes.Loops && node != BrainNav.Nodes.Effects)
        {
            BrainNav.singleton.ResetPositions();
        }

        // if loop
        if (node == BrainNav.Nodes.Loops && !BrainNav.singleton.loopSphere.isOpen && BrainManager.singleton.data.levelSequence.Count > 1)
        {
            // Holding 1 or 2 while clicking the loop node marks the selected sequence item as the
            // channel's start or end puzzle instead of opening it. An item already set as the
            // other end is left unchanged.
            if (Input.GetKey(KeyCode.Alpha1))
            {
                if (GameManager.singleton.songData.channels[BrainManager.singleton.brainIndex].endPuzzleIndex != BrainSeq.singleton.selectedIndex)
                {
                    BrainSeq.singleton.ClearStartIndexIcons();
                    BrainSeq.singleton.brainSeqItems[BrainSeq.singleton.selectedIndex].brainLoop.endArrow.SetActive(false);
                    BrainSeq.singleton.brainSeqItems[BrainSeq.singleton.selectedIndex].brainLoop.startArrow.SetActive(true);
                    GameManager.singleton.songData.channels[BrainManager.singleton.brainIndex].startPuzzleIndex = BrainSeq.singleton.selectedIndex;
                }
            }
            else if (Input.GetKey(KeyCode.Alpha2))
            {
                if (GameManager.singleton.songData.channels[BrainManager.singleton.brainIndex].startPuzzleIndex != BrainSeq.singleton.selectedIndex)
                {
                    BrainSeq.singleton.ClearEndIndexIcons();
                    BrainSeq.singleton.brainSeqItems[BrainSeq.singleton.selectedIndex].brainLoop.endArrow.SetActive(true);
                    BrainSeq.singleton.brainSeqItems[BrainSeq.singleton.selectedIndex].brainLoop.startArrow.SetActive(false);
                    GameManager.singleton.songData.channels[BrainManager.singleton.brainIndex].endPuzzleIndex = BrainSeq.singleton.selectedIndex;

                    
                }
            }
            else
            {
                StartCoroutine(waitAndOpenLoop());
                BrainSeq.singleton.Close();
            }
        }
        // if seq
        if (node == BrainNav.Nodes.Seq)
        {
            StartCoroutine(waitAndOpenSeq());
        }

        // if effect
        if (node == BrainNav.Nodes.Effects && BrainSeq.singleton.selectedIndex < BrainSeq.singleton.brainSeqItems.Count && BrainSeq.singleton.brainSeqItems[BrainSeq.singleton.selectedIndex].brainLoop.data.name != "empty")
        {
            // Effects open only when the selected item exists and its loop is not named "empty".
            BrainSeq.singleton.Close();
            StartCoroutine(waitAndOpenEffects());
        }
    }

    /// <summary>
    /// In create mode with a single level, the loop is zoomed into and loaded instead, and
    /// transitioning stays set. Otherwise it waits one animation time, moves this node into the
    /// gap, closes the effect and loop spheres, waits again for the close, then opens the loop
    /// sphere.
    /// </summary>
    System.Collections.IEnumerator waitAndOpenLoop()
    {
        if (GameManager.singleton.currentGameMode == GameModes.create && BrainManager.singleton.data.levels.Count == 1)
        {
            loadingLevel = true;
            transitioning = true;
            if (BrainSeq.singleton.selectedIndex < BrainSeq.singleton.brainSeqItems.Count)
            {
                BrainSeq.singleton.brainSeqItems[BrainSeq.singleton.selectedIndex].brainLoop.ZoomAndLoadLevel();
            }

            yield break;
        }

        if (transitioning == true || BrainNav.singleton.loopSphere.isOpen ) {
            yield break;
        }

        transitioning = true;

        yield return animationTimeWait;
        BrainNav.singleton.FindNewPositions(myTransform);
        CloseEffects();

        BrainNav.singleton.loopSphere.Close();

        yield return animationTimeWait;
        BrainNav.singleton.loopSphere.Open();
        
        transitioning = false;
    }

    /// <summary>
    /// Closes the effect and loop spheres, then waits twice the animation time before opening the
    /// sequence.
    /// </summary>
    System.Collections.IEnumerator waitAndOpenSeq()
    {
        if (transitioning == true || BrainSeq.singleton.isOpen ) {
            yield break;
        }
        
        transitioning = true;

        CloseEffects();

        BrainNav.singleton.loopSphere.Close();
        yield return doubleAnimationTimeWait;

        BrainSeq.singleton.Open();
        
        transitioning = false;
    }

    System.Collections.IEnumerator waitAndOpenEffects()
    {
        if (transitioning == true || sphere.isOpen )
        {
            yield break;
        }

        transitioning = true;

        yield return animationTimeWait;
        BrainNav.singleton.FindNewPositions(myTransform);
        CloseEffects();
        
        BrainNav.singleton.loopSphere.Close();

        // Waits once more while effect nodes are being reset, so the re-laid row settles before
        // the sphere opens.
        if (BrainEffectSphere.resetEffectNodes)
        {
            yield return animationTimeWait;
        }

        yield return animationTimeWait;

        // The sphere stays closed while the effect parameter window is showing.
        if (BrainManager.singleton.effectParamWindowGO.activeInHierarchy == false) sphere.Open();
        
        transitioning = false;
    }

    /// <summary>
    /// Closes every effect sphere except this node's own, so an effect node being opened does not
    /// close itself.
    /// </summary>
    void CloseEffects()
    {
        for (int i = 0; i < BrainNav.singleton.effectNodes.Count; i++)
        {
            BrainNavNode node = BrainNav.singleton.effectNodes[i];

            if (this.node == BrainNav.Nodes.Effects && node.myTransform == myTransform)
            {
                continue;
            }
            node.sphere.Close();
        }
    }
}
