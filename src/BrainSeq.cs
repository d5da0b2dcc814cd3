/*
 * Shows the level sequence as a vertical list of pooled items spaced brainSeqItemHeight apart, and
 * scrolls the list so the selected item lines up with its parent. Open fans the items out from the
 * selected slot. Close tweens them away and returns all but the selected item, which stays as
 * closedBrainSeqItem until the next Open. Load must run before the other calls because it creates
 * the pool and caches the transforms.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class BrainSeq : MonoBehaviorSingleton<BrainSeq>
{
    public GameObject brainSeqItem;
    PoolManager brainSeqItemPool;

    public const float brainSeqItemHeight = 1.5f;

    const float closeTime = .5f;

    public int length;

    public List<BrainSeqItem> brainSeqItems;

    /// <summary>
    /// The item lined up with the parent. ScrollTo changes it and raises SelectedIndexChanged when
    /// it moves.
    /// </summary>
    public int selectedIndex;

    public delegate void SelectedIndexChangedEventHandler();
    public static event SelectedIndexChangedEventHandler SelectedIndexChanged;

    bool _isOpen;
    public bool isOpen { get { return _isOpen; } }

    Transform myTransform;
    Transform myParentTransform;

    public GameObject closedBrainSeqItem;

    public float brainSeqOffset;

    public AddLoopBrainSeqItem AddLoopBrainSeqItem;

    public void Load()
    {
        brainSeqOffset = transform.position.y;

        myTransform = transform;
        myParentTransform = myTransform.parent;

        brainSeqItemPool = new PoolManager(brainSeqItem);

        brainSeqItems = new List<BrainSeqItem>();

        // A single item at index 0 is what shows while the list is closed; Open returns it to the
        // pool.
        closedBrainSeqItem = brainSeqItemPool.GetObjectFromPool(myTransform.position);
        closedBrainSeqItem.GetComponent<BrainSeqItem>().SetIndex(0, brainSeqItemHeight);

        Open();
    }

    public void Open()
    {
        if (_isOpen)
        {
            return;
        }
        _isOpen = true;

        brainSeqItemPool.ReturnObjectToPool(closedBrainSeqItem);
        closedBrainSeqItem = null;

        BrainNav.singleton.loopSphere.ClearAllTags(true);

        foreach (BrainNavNode node in BrainNav.singleton.effectNodes)
        {
            node.sphere.ClearAllTags(true);
        }

        // length sets how many items are built and the bound ScrollTo wraps at.
        length = BrainManager.singleton.data.levelSequence.Count;

        if (GameManager.singleton.currentGameMode == GameModes.create)
        {
            // get the maximum num of loops across all channels

            length = GameManager.singleton.currentGameData.GetCreativeModeSongLength(true);
        }

        for (int i = 0; i < length; i++)
        {
            GameObject seqItemGO = brainSeqItemPool.GetObjectFromPool();
            brainSeqItems.Add(seqItemGO.GetComponent<BrainSeqItem>());
            Transform seqItemTransform = seqItemGO.transform;
            seqItemTransform.parent = myTransform;
            // Each item starts at the selected slot and tweens to its own local y of -i * height,
            // so the list fans out from the selection. With height 1.5, item 2 ends at -3.
            seqItemTransform.localPosition = new Vector3(0, (-selectedIndex) * brainSeqItemHeight, 0);
            brainSeqItems[i].SetIndex(i, brainSeqItemHeight);

            seqItemTransform.DOLocalMove(new Vector3(0, (-i) * brainSeqItemHeight, 0), .5f);
        }

        AddLoopBrainSeqItem.gameObject.SetActive(true);
        // The add-loop item sits one slot below the last item.
        AddLoopBrainSeqItem.myTransform.DOLocalMove(new Vector3(0, (-length) * brainSeqItemHeight, 0), .5f);
    }

    public void Close()
    {
        if (!_isOpen)
        {
            return;
        }
        _isOpen = false;

        for (int i = 0; i < brainSeqItems.Count; i++)
        {
            // Items collapse to world y 0 at the list's x and z, and each tween's completion calls
            // ReturnItemsToPool, which marks the kept item selected.
            brainSeqItems[i].myTransform.DOMove(new Vector3(myTransform.position.x, 0, myTransform.position.z), closeTime).OnComplete(ReturnItemsToPool);
        }

        AddLoopBrainSeqItem.gameObject.SetActive(false);
    }

    /// <summary>
    /// Rebuilds at once without the close tween. Items go back with no selected marking, and Open
    /// then also returns the kept item.
    /// </summary>
    public void ReOpen()
    {
        ReturnItemsToPool(false);
        _isOpen = false;
        Open();
    }

    void ReturnItemsToPool()
    {
        ReturnItemsToPool(true);
    }

    /// <summary>
    /// Every item except the selected one goes back to the pool. The selected one is kept as
    /// closedBrainSeqItem, and the list is emptied.
    /// </summary>
    void ReturnItemsToPool(bool setSelected)
    {
        for (int i = 0; i < brainSeqItems.Count; i++)
        {
            if (i != selectedIndex)
            {
                brainSeqItemPool.ReturnObjectToPool(brainSeqItems[i].myGameObject);
            }
            else
            {
                closedBrainSeqItem = brainSeqItems[i].myGameObject;

                if (setSelected) brainSeqItems[i].SetSelected();
            }
        }
        brainSeqItems.Clear();
    }

    public void ScrollTo(int index, float animationTime = .5f)
    {
        Utils.GlobalUtils.DebugLog("Scroll to index " + index);
        if (!isOpen)
        {
            return;
        }


        // Indices past the end wrap to 0.
        if (index >= length)
        {
            index = 0;
        }


        int prevIndex = selectedIndex;
        selectedIndex = index;

        GameManager.singleton.brainSelectedIndex = selectedIndex;

        if (selectedIndex != prevIndex)
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged();
        }

        float toY;
        // Raising the list by index * height brings that item, at local y -index * height, level
        // with the parent; index 2 with height 1.5 raises it by 3. The background sphere turns by
        // the same distance the list moves.
        toY = myParentTransform.position.y + (index * brainSeqItemHeight);


        BrainCamBGColor.singleton.TweenBrainSphereRotation(-1 * (myTransform.position.y - toY), animationTime);
        myTransform.DOMove(new Vector3(myTransform.position.x, toY, myTransform.position.z), animationTime);
    }

    /// <summary>
    /// Walks the items from top to bottom, keeping the nearest eligible one so far. Once an
    /// eligible item is no nearer, it scrolls back to that one with a 0.1 s tween. In play mode
    /// only unlocked puzzle levels qualify, and items are matched to levelSequence by index. If
    /// none qualifies, 9999 remains and the current selectedIndex is kept.
    /// </summary>
    public void ScrollToClosestSeqItem()
    {
        Utils.GlobalUtils.DebugLog("Scroll to closest");
        int closestIndex = 9999;
        float smallestDistance = 99999;
        for (int i = 0; i < brainSeqItems.Count; i++)
        {
            float distanceToItem;
            distanceToItem = brainSeqItems[i].myTransform.position.y - myParentTransform.position.y;

            GameLevelData data = GameManager.singleton.currentGameMode == GameModes.create ? default(GameLevelData) : BrainManager.singleton.data.levels[BrainManager.singleton.data.levelSequence[i]];
            if (GameManager.singleton.currentGameMode == GameModes.create || (data.unlocked && data.data.isPuzzle))
            {
                if (Mathf.Abs(distanceToItem) < smallestDistance)
                {
                    smallestDistance = distanceToItem;
                    closestIndex = i;
                }
                else
                {
                    ScrollTo(closestIndex, .1f);
                    return;
                }
            }
            if (i == brainSeqItems.Count - 1)
            {
                ScrollTo(closestIndex == 9999 ? selectedIndex : closestIndex, .1f);
                return;
            }
        }
    }

    /// <summary>
    /// Called before a new start item is marked, so only one start arrow shows.
    /// </summary>
    public void ClearStartIndexIcons()
    {
        for (int i = 0; i < brainSeqItems.Count; i++)
        {
            brainSeqItems[i].brainLoop.startArrow.SetActive(false);
        }
    }

    public void ClearEndIndexIcons()
    {
        for (int i = 0; i < brainSeqItems.Count; i++)
        {
            brainSeqItems[i].brainLoop.endArrow.SetActive(false);
        }
    }
}
