/*
 * Lays out a horizontal row of navigation nodes along the line from seqNode to brainLineEnd and
 * animates them with DOTween. The loop node comes first, followed by pooled effect nodes. The
 * number of effect nodes follows the largest effect count among the levels in the sequence, with
 * one spare slot until the cap is reached. ResetPositions spaces every node evenly, while
 * FindNewPositions packs the other nodes toward both ends and centres a clicked node in the gap.
 * Each layout also writes the node's target into its sphere's closePosition.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

using Utils;

public class BrainNav : MonoBehaviorSingleton<BrainNav>
{
    private List<Vector3> leftSidePos;
    private List<Vector3> rightSidePos;
    private List<Vector3> defaultPos;
    
    public enum Nodes
    {
        Seq,
        Loops,
        Effects,
        PlayButton
    }

    public Transform seqNode;
    public Transform loopNode;
    public Transform outputNode;
    public Transform brainLineStart;
    public Transform brainLineEnd;
    /// <summary>
    /// effectNodes holds only the pooled effect nodes. allNodes is the layout order: loopNode
    /// first, then effect nodes in the order they were added.
    /// </summary>
    public List<BrainNavNode> effectNodes;
    public List<Transform> allNodes;
    /// <summary>
    /// The x distance between seqNode and brainLineEnd. ResetPositions sets it and FindNewPositions
    /// reuses it, so ResetPositions must run first.
    /// </summary>
    private float totalLength;
    public Transform center;
    public BrainLoopSphere loopSphere;

    public GameObject effectNodePrefab;
    public PoolManager effectNodePool;

    public float animationTime = .5f;

    public const int maxNumEffects = 3;
    public int highestNumEffects;

    void Start()
    {
        effectNodes = new List<BrainNavNode>();
        effectNodePool = new PoolManager(effectNodePrefab);
        
        leftSidePos = new List<Vector3>();
        rightSidePos = new List<Vector3>();
        defaultPos = new List<Vector3>();

        AddAllLevelEffectNodes();
    }

    public void ResetEffectNodes()
    {
        RemoveAllLevelEffectNodes();
        AddAllLevelEffectNodes();
    }

    /// <summary>
    /// Clears every tag on each effect sphere before returning its node to the pool, then resets
    /// the brain connections.
    /// </summary>
    void RemoveAllLevelEffectNodes()
    {
        for (int i = 0; i < effectNodes.Count; i++)
        {
            effectNodes[i].sphere.ClearAllTags(true);
            effectNodePool.ReturnObjectToPool(effectNodes[i].myGameObject);
        }
        effectNodes.Clear();

        // remove connections
        MonoBehaviorSingleton<BrainConnectionManager>.singleton.ResetBrainConnections();
    }

    public void RemoveAllEffectNodeLabels()
    {
        for (int i = 0; i < effectNodes.Count; i++)
        {
            effectNodes[i].sphere.ClearAllTags(true);
        }
    }

    public void AddAllLevelEffectNodes()
    {
        // Find the loop with the max number of effects
        highestNumEffects = 0;

        for (int i = 0; i < BrainManager.singleton.data.levelSequence.Count; i++)
        {
            string id = BrainManager.singleton.data.levelSequence[i];
            // addIfGreater is false, so this pass only records the maximum; the nodes are built
            // below once the count is known.
            checkIfHighestNumEffects(BrainManager.singleton.data.levels[id].data.effects.Count, false);
        }

        if (allNodes == null)
        {
            allNodes = new List<Transform>();
        }
        else
        {
            allNodes.Clear();
        }

        // Added first so the loop node keeps index 0, which ResetPositions relies on when it gives
        // loopSphere defaultPos[0].
        allNodes.Add(loopNode);

        // Adds one spare node beyond the largest effect count, up to the cap. A highest count of 1
        // gives 2 nodes, 2 gives 3, and 3 also gives 3.
        int totalEffects = highestNumEffects + 1;
        if (highestNumEffects == maxNumEffects)
        {
            totalEffects = maxNumEffects;
        }

        for (int i = 0; i < totalEffects; i++)
        {
            AddEffectNode(false);
        }

        ResetPositions();
    }

    /// <summary>
    /// Grows the row when a level gains effects. With highest 1 and numEffects 2, the loop adds one
    /// node (i runs from 1 to 1), which keeps one spare. At numEffects 3 nothing is added, because
    /// the row already holds the capped 3. Whenever the count rises, the new maximum is recorded.
    /// </summary>
    public void checkIfHighestNumEffects(int numEffects, bool addIfGreater = true)
    {
        if (numEffects > highestNumEffects)
        {
            if (addIfGreater && numEffects < maxNumEffects)
            {
                for (int i = highestNumEffects; i < numEffects; ++i)
                {
                    AddEffectNode(false);
                }
                ResetPositions();
            }

            highestNumEffects = numEffects;
        }
    }

    public void AddEffectNode(bool resetPostions = true)
    {
        // Nodes are only built in create mode; in any other mode the call can at most re-lay out
        // the existing row.
        if (GameManager.singleton.currentGameMode == GameModes.create)
        {
            // create node
            GameObject go = effectNodePool.GetObjectFromPool(center.position);
            BrainNavNode node = go.GetComponent<BrainNavNode>();

            BrainEffectSphere sphere = node.sphere;
            sphere.node = node;
            // Read before the Add below, so indices run 0, 1, 2 in creation order and match
            // entries in the current level's effects list. Slots past that list start as "none".
            sphere.effectIndex = effectNodes.Count;

            // initialize it with a selected tag
            if (sphere.selectedTag == null && BrainNav.singleton.loopSphere.selectedTag != null)
            {
                GameObject newSelectedTag = sphere.GetObjectFromPool();
                sphere.SetSelectedTag(newSelectedTag,true);
                if (!sphere.selectedTag.activeInHierarchy)
                {
                    GlobalUtils.DebugLogWarning("why isn't this active??");
                    sphere.SetSelectedTag(sphere.selectedTag, true);
                }

                BrainEffect ef = sphere.selectedTag.GetComponent<BrainEffect>();

                if (sphere.effectIndex < BrainManager.singleton.GetCurrentLevelData().effects.Count)
                {
                    ef.SetType(BrainManager.singleton.GetCurrentLevelData().effects[sphere.effectIndex], sphere);
                }
                else
                {
                    ef.SetType("none", sphere);
                }
            }

            // add to list
            effectNodes.Add(node);
            allNodes.Add(node.myTransform);
            // add brain connection
            BrainConnectionManager.singleton.EffectNodeAdded(node.myTransform);
        }
        if (resetPostions)
        {
            ResetPositions();
        }
    }

    public bool isEffectNodeOpen()
    {
        foreach (BrainNavNode en in effectNodes)
        {
            if (en.sphere.isOpen)
            {
                return true;
            }
        }
        return false;
    }

    public void ResetPositions()
    {
        // Example: totalLength 8 with 3 nodes gives a spacing of 8 / 4 = 2. The nodes land at
        // seqNode.x + 2, + 4 and + 6, leaving equal margins at both ends.
        totalLength = Mathf.Abs(seqNode.position.x - brainLineEnd.position.x);

        if (defaultPos == null)
        {
            defaultPos = new List<Vector3>();
        }
        int totalNodes = allNodes.Count;

        defaultPos.Clear();

        for (int i=0; i<totalNodes; i++)
        {
            defaultPos.Add(new Vector3(seqNode.position.x + totalLength / (totalNodes + 1) * (i + 1), center.position.y, center.position.z));
        }

        for (int i=0; i< allNodes.Count; i++)
        {
            allNodes[i].DOMove(defaultPos[i], animationTime);

            // Each effect node keeps its sphere as child 0; the loop node's sphere is the separate
            // loopSphere.
            if (allNodes[i] != loopNode)
            {
                allNodes[i].GetChild(0).GetComponent<BrainEffectSphere>().closePosition = defaultPos[i];
            }
            else
            {
                loopSphere.closePosition = defaultPos[0];
            }
        }
    }

    /// <summary>
    /// Neighbours on each side are packed toward their own end with half the normal step,
    /// totalLength / 2 / count, and the clicked node goes midway in the gap. Example: 3 nodes,
    /// totalLength 12, click at index 1. The step is 2, the left node goes to seqNode.x + 2, the
    /// right node to end.x - 2, and the clicked node to seqNode.x + 6. The clicked transform must
    /// be in allNodes.
    /// </summary>
    public void FindNewPositions(Transform clicked)
    {
        int selectedIndex = 0;

        selectedIndex = allNodes.IndexOf(clicked);
        GlobalUtils.DebugLog("Find new positions for node at index " + selectedIndex);

        int endIndex = allNodes.Count-1;

        int leftItems = selectedIndex;
        int rightItems = endIndex - leftItems;

        leftSidePos.Clear();
        
        // for each, find the point on line A and B
        for (int i = 0; i < leftItems; i++)
        {
            leftSidePos.Add(new Vector3(seqNode.position.x + (totalLength / 2f / (endIndex + 1) * (i + 1)), center.position.y, center.position.z));
        }

        rightSidePos.Clear();
        for (int i = 0; i < rightItems; i++)
        {
            rightSidePos.Add(new Vector3(brainLineEnd.position.x - (totalLength / 2f / (endIndex + 1) * (i + 1)) ,center.position.y, center.position.z));
        }
        
        // Built from the end inward; reversing puts index 0 next to the clicked node, matching the
        // order of allNodes.
        rightSidePos.Reverse();

        defaultPos.Clear();

        for (int i = 0; i < endIndex; i++)
        {
            defaultPos.Add(new Vector3(seqNode.position.x + (totalLength / (endIndex + 1) * (i + 1)), center.position.y, center.position.z));
        }
        
        Vector3 newPosition= new Vector3();

        // if this is the first item
        if (selectedIndex == 0)
        {
            // The first node centres between seqNode and its nearest right neighbour, so this
            // branch expects at least one node after it.
            newPosition = new Vector3(seqNode.position.x + Mathf.Abs(seqNode.position.x - rightSidePos[0].x) / 2, center.position.y, center.position.z);  
        }
        // if this is the last
        else if (selectedIndex == allNodes.Count-1)
        {
            newPosition = new Vector3(leftSidePos[leftItems-1].x + Mathf.Abs(leftSidePos[leftItems - 1].x - brainLineEnd.position.x)/2, center.position.y, center.position.z);
        }
        // if this is in the middle
        else
        {
            newPosition = new Vector3(leftSidePos[leftItems - 1].x + Mathf.Abs(leftSidePos[leftItems-1].x - rightSidePos[0].x)/2, center.position.y, center.position.z);
        }
        clicked.DOMove(newPosition, animationTime);

        if (clicked != loopNode)
        {
            clicked.GetChild(0).GetComponent<BrainEffectSphere>().closePosition = newPosition;
        }
        else
        {
            loopSphere.closePosition = newPosition;
        }

        for (int i=0; i<selectedIndex; i++)
        {
            allNodes[i].DOMove(leftSidePos[i], animationTime);

            if (allNodes[i] != loopNode)
            {
                allNodes[i].GetChild(0).GetComponent<BrainEffectSphere>().closePosition = leftSidePos[i];
            }
            else
            {
                loopSphere.closePosition = leftSidePos[i];
            }
        }
        // Only nodes after the clicked one land here. The loop node sits at index 0 and never
        // does, so no loopNode check is needed.
        for (int i = selectedIndex+1; i < allNodes.Count; i++)
        {
            allNodes[i].DOMove(rightSidePos[(i - (selectedIndex + 1))], animationTime);
            allNodes[i].GetChild(0).GetComponent<BrainEffectSphere>().closePosition = rightSidePos[(i - (selectedIndex + 1))];
        }
    }
}
