// The shared songs menu on the menu scene's DownloadSongs canvas: DownloadSongsFirebase with one poster
// pool a band scene (11-14), the page buttons and label, the latest/featured toggles and the download button.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameStart {
	/// <summary>
	/// Attaches DownloadSongsFirebase to the shared songs canvas and fills its fields with blank
	/// objects: the poster prefabs, a poster parent, and the Download, Edit and Play buttons, all
	/// three under the one song options object. The previous and next page buttons and the Latest
	/// and Featured toggles call the FirebaseHelper passed in, not the download menu, through
	/// persistent listeners stored as the inspector stores them. Both toggles belong to one
	/// ToggleGroup, so switching one on switches the other off.
	/// </summary>
	static partial void BuildDownloadSongsMenu(MenuCanvas canvas, FirebaseHelper firebase) {
		var download = canvas.gameObject.AddComponent<DownloadSongsFirebase>();
		download.posterPrefabs = PosterPrefabs(canvas.transform);
		download.posterParent = Blank("Posters", canvas.transform).transform;
		download.songOptionsParent = Blank("SongOptions", canvas.transform);
		Button(Blank("Download", download.songOptionsParent.transform), download.Download);
		Button(Blank("Edit", download.songOptionsParent.transform), download.LoadTopPosterToEdit);
		Button(Blank("Play", download.songOptionsParent.transform), download.LoadTopPosterToPlay);
		download.previousButton = Add<Button>("Previous", canvas.transform);
		UnityEventTools.AddPersistentListener(download.previousButton.onClick, firebase.PreviousButton);
		download.nextButton = Add<Button>("Next", canvas.transform);
		UnityEventTools.AddPersistentListener(download.nextButton.onClick, firebase.NextButton);
		download.pageNumber = Add<Text>("PageNumber", canvas.transform);
		var lists = Add<ToggleGroup>("Lists", canvas.transform);
		var latest = Add<Toggle>("Latest", lists.transform);
		latest.group = lists;
		UnityEventTools.AddPersistentListener(latest.onValueChanged, firebase.GetLatestSongs);
		var featured = Add<Toggle>("Featured", lists.transform);
		featured.group = lists;
		UnityEventTools.AddPersistentListener(featured.onValueChanged, firebase.GetFeaturedSongs);
	}
}
