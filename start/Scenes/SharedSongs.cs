// The shared songs menu (issue 15) on the menu scene's DownloadSongs canvas: DownloadSongsFirebase with one poster
// pool a band scene (11-14), the page buttons and label, the latest/featured toggles and the download button.
using UnityEngine;
using UnityEngine.UI;

public static partial class GameStart {
	static partial void BuildDownloadSongsMenu(MenuCanvas canvas) {
		var download = canvas.gameObject.AddComponent<DownloadSongsFirebase>();
		download.posterPrefabs = PosterPrefabs(canvas.transform);
		download.posterParent = Blank("Posters", canvas.transform).transform;
		download.songOptionsParent = Blank("SongOptions", canvas.transform);
		Add<Button>("Download", download.songOptionsParent.transform).onClick.AddListener(download.Download);
		Add<Button>("Edit", download.songOptionsParent.transform).onClick.AddListener(download.LoadTopPosterToEdit);
		Add<Button>("Play", download.songOptionsParent.transform).onClick.AddListener(download.LoadTopPosterToPlay);
		download.previousButton = Add<Button>("Previous", canvas.transform);
		download.previousButton.onClick.AddListener(() => FirebaseHelper.singleton.PreviousButton());
		download.nextButton = Add<Button>("Next", canvas.transform);
		download.nextButton.onClick.AddListener(() => FirebaseHelper.singleton.NextButton());
		download.pageNumber = Add<Text>("PageNumber", canvas.transform);
		var lists = Add<ToggleGroup>("Lists", canvas.transform);
		var latest = Add<Toggle>("Latest", lists.transform);
		latest.group = lists;
		latest.onValueChanged.AddListener(v => FirebaseHelper.singleton.GetLatestSongs(v));
		var featured = Add<Toggle>("Featured", lists.transform);
		featured.group = lists;
		featured.onValueChanged.AddListener(v => FirebaseHelper.singleton.GetFeaturedSongs(v));
	}
}
