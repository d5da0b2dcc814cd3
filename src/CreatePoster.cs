/*
 * Poster tile for a song. SetSongData stores the song's name, pool index, loop count and puzzle
 * count and writes them to the labels. A click asks whichever song menu is open to move to its
 * next poster.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatePoster : MonoBehaviour
{
    public Text songNameLabel, LoopsNum, PuzzlesNum, artistNameText;
    public string songName;
    public int poolIndex;
    public int numLoops;
    public int numPuzzles;
    public string key;
    public void SetSongData(string name, int poolIndex, int loops, int puzzles, string artistName = null)
    {
        songName = name;
        this.poolIndex = poolIndex;
        numLoops = loops;
        numPuzzles = puzzles;

        // The artist line appears only for a non-empty name, shown as "By " plus the name; a null
        // or empty name hides it.
        if (!string.IsNullOrEmpty(artistName))
        {
            artistNameText.text = "By " + artistName;
            artistNameText.gameObject.SetActive(true);
        }
        else
        {
            artistNameText.gameObject.SetActive(false);
        }
        
        songNameLabel.text = songName;
        LoopsNum.text = numLoops.ToString();
        PuzzlesNum.text = numPuzzles.ToString();
    }

    public void OnClick()
    {
        // A click does nothing unless the current menu is either the creative song selection menu
        // or the download songs menu.
        if (MonoBehaviorSingleton<NewMenuManager>.singleton.currentMenu == MonoBehaviorSingleton<NewMenuManager>.singleton.creativeSongSelectionMenu)
        {
            MonoBehaviorSingleton<NewCreateSongMenu>.singleton.ShuffleToNextPoster();
        }
        else if (MonoBehaviorSingleton<NewMenuManager>.singleton.currentMenu == MonoBehaviorSingleton<NewMenuManager>.singleton.downloadSongsMenu)
        {
            MonoBehaviorSingleton<DownloadSongsFirebase>.singleton.ShuffleToNextPoster();
        }
    }
}
