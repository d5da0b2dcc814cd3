using UnityEngine;

/// <summary>
/// The "add loop" tile under the open brain sequence. In create mode, while the channel is
/// stopped, a click adds an empty slot to the channel and reopens the list at it. Outside create
/// mode it hides itself.
/// </summary>
public class AddLoopBrainSeqItem : ObjectInputManager
{
	public Transform myTransform;

	void Awake()
	{
		Draggable = false;
		myTransform = transform;
		OnClick += Clicked;
	}

	void Update()
	{
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create)
		{
			gameObject.SetActive(false);
		}
	}

	public void Clicked(TouchableObject sender)
	{
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create || !MonoBehaviorSingleton<BrainManager>.singleton.stopped)
		{
			return;
		}
		MonoBehaviorSingleton<BrainManager>.singleton.data.levelSequence.Add(GameManager.empty);
		BrainSeq seq = MonoBehaviorSingleton<BrainSeq>.singleton;
		seq.ReOpen();
		seq.ScrollTo(seq.length - 1);
	}
}
