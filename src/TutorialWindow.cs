using UnityEngine;

/// <summary>
/// The puzzle's tutorial window. Its pages are grouped under pagesParent in children named by
/// PageSetName (song and level, or "LoopEditor" in create mode); the window shows a group's
/// pages one at a time and holds back grid input while it is open.
/// </summary>
public class TutorialWindow : MonoBehaviour
{
	public GameObject myGameObject;
	public Transform pagesParent;

	protected Transform currentPages;
	protected int currentPage;

	/// <summary>
	/// The loaded puzzle's number within its song: the puzzle loops of the channels before it,
	/// then its place among its own channel's puzzle loops. 0 is the first puzzle.
	/// </summary>
	public int CalculateLevelIndex()
	{
		GameLevelData level = MonoBehaviorSingleton<PuzzleManager>.singleton.loadedLevel;
		SongData song = MonoBehaviorSingleton<GameManager>.singleton.songData;
		int index = 0;
		for (int c = 0; c <= level.channel && c < song.channels.Length; c++)
		{
			int count = c < level.channel ? song.channels[c].levels.Count : Mathf.Min(level.levelIndex, song.channels[c].levels.Count);
			for (int i = 0; i < count; i++)
			{
				LevelData ld = song.getLevelData(c, i);
				if (ld != null && ld.isPuzzle)
				{
					index++;
				}
			}
		}
		return index;
	}

	protected string PageSetName()
	{
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create)
		{
			return "LoopEditor";
		}
		return MonoBehaviorSingleton<GameManager>.singleton.currentSongName + " " + CalculateLevelIndex();
	}

	public void OpenOnFirstPage()
	{
		ShowPages(PageSetName());
	}

	/// <summary>
	/// Shows the first page of the named group; a missing or empty group closes the window.
	/// </summary>
	protected void ShowPages(string setName)
	{
		CloseImmediate();
		currentPages = pagesParent.Find(setName);
		if (currentPages == null || currentPages.childCount == 0)
		{
			GlobalUtils.DebugLog("No tutorial pages for " + setName);
			Close();
			return;
		}
		myGameObject.SetActive(true);
		currentPages.gameObject.SetActive(true);
		currentPage = -1;
		NextPage();
		InputScript.StopInput = true;
	}

	/// <summary>
	/// The window's next button: the next page, or closing after the last.
	/// </summary>
	public void NextPage()
	{
		if (currentPage >= 0)
		{
			currentPages.GetChild(currentPage).gameObject.SetActive(false);
		}
		currentPage++;
		if (currentPage >= currentPages.childCount)
		{
			Close();
			return;
		}
		currentPages.GetChild(currentPage).gameObject.SetActive(true);
	}

	/// <summary>
	/// The window's close button: hides it and gives input back to the grid (in the loop editor
	/// the grid waits for its tutorial panel to close).
	/// </summary>
	public void Close()
	{
		CloseImmediate();
		InputScript.StopInput = false;
		if (LoopEditorManager.SingletonExists())
		{
			MonoBehaviorSingleton<LoopEditorManager>.singleton.tutorialPanelIsOpen = false;
		}
	}

	public void CloseImmediate()
	{
		for (int i = 0; i < pagesParent.childCount; i++)
		{
			Transform pages = pagesParent.GetChild(i);
			for (int j = 0; j < pages.childCount; j++)
			{
				pages.GetChild(j).gameObject.SetActive(false);
			}
			pages.gameObject.SetActive(false);
		}
		currentPages = null;
		currentPage = -1;
		myGameObject.SetActive(false);
	}
}
