/*
 * Shows an update prompt when the app's version is below a minimum held on UserManager, and only
 * while UserManager.UpdateMessageShowed is false. InitUpdateController must supply the menu first,
 * because its buttons are hidden while a prompt is up. CheckVersion then starts the required or
 * the recommended dialog coroutine. Each dialog marks the prompt as shown, can download a banner
 * that is saved as PNG and reloaded into MessageRawImage, and then reveals the panel. Only the
 * recommended dialog shows the play button, whose handler closes the panel and restores the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UpdateControllerScript : MonoBehaviour
{

	[HideInInspector]
	public MenuControllerScript MenuController = null;

	public Text MessageText;
	public RawImage MessageRawImage;
	public Button PlayAppButton;

	public GameObject ContentParent;


	/// <summary>
	/// Must run before any dialog appears, since both dialog coroutines and PlayAppButtonPressed
	/// use MenuController.
	/// </summary>
	public void InitUpdateController (MenuControllerScript Delegate)
	{
		MenuController = Delegate;
	}

	public void CheckVersion ()
	{
		// The dialog coroutines set this flag, so after one prompt any later call does nothing.
		if (UserManager.Instance.UpdateMessageShowed) {
			return;
		}	
			
		Version CurrentVesion;
		// A missing or unparseable version becomes 0.0, which the checks below treat as unknown.
		if (!TryParseVersion (Application.version, out CurrentVesion)) {
			CurrentVesion = new Version ();
		}

		Version RecommendedMinVersion;
		if (!TryParseVersion (UserManager.Instance.RecommendedMinVersion, out RecommendedMinVersion)) {
			RecommendedMinVersion = new Version ();
		}

		Version RequiredMinVersion;
		if (!TryParseVersion (UserManager.Instance.RequiredMinVersion, out RequiredMinVersion)) {
			RequiredMinVersion = new Version ();
		}

		Debug.Log ("CurrentVesion=" + CurrentVesion.ToString () + " RecommendedMinVersion=" + RecommendedMinVersion.ToString () + " RequiredMinVersion=" + RequiredMinVersion.ToString ());

		// The panel and image start hidden and become visible only when a dialog coroutine reaches
		// its end, so they stay hidden when no update is needed.
		ContentParent.gameObject.SetActive (false);
		MessageRawImage.gameObject.SetActive (false);
		// A comparison runs only when both versions are known (not 0.0), and the required minimum
		// is checked first. Example: current 1.9, required 1.10 and recommended 2.0 give the
		// required dialog, since 1.9 < 1.10.
		if ((CurrentVesion != new Version ()) && (RequiredMinVersion != new Version ()) && (CurrentVesion < RequiredMinVersion)) {
			StartCoroutine (ShowRequiredUpdateDialog ());
		} else if ((CurrentVesion != new Version ()) && (RecommendedMinVersion != new Version ()) && (CurrentVesion < RecommendedMinVersion)) {
			StartCoroutine (ShowRecommendedUpdateDialog ());
		}
	}

	// A version compares part by part ("1.10" is after "1.9"), in any locale; a whole number is that major version.
	static bool TryParseVersion (string _Text, out Version _Version)
	{
		// Version.TryParse needs at least a major and a minor part, so "3" is passed as "3.0";
		// null is passed unchanged and fails the parse.
		return Version.TryParse (_Text != null && _Text.IndexOf ('.') < 0 ? _Text + ".0" : _Text, out _Version);
	}

	IEnumerator ShowRequiredUpdateDialog ()
	{
		// Set before the download yields, so a CheckVersion call during the wait returns early
		// instead of starting a second dialog.
		UserManager.Instance.UpdateMessageShowed = true;
		if (UserManager.Instance.ImageUpdateRequiredUrl != string.Empty) {
			// An empty URL skips the image; otherwise the panel appears only after this download
			// finishes or fails.
			yield return StartCoroutine (LoadOneImageFromWEB (UserManager.Instance.ImageUpdateRequiredUrl, Application.persistentDataPath + "/update.pc"));
		}
			
		MenuController.SlotsButton.gameObject.SetActive (false);
		MenuController.LeaderboardButton.gameObject.SetActive (false);
		MenuController.TournamentsHistoryButton.gameObject.SetActive (false);
		// The play button is hidden as well, so this panel offers no path to PlayAppButtonPressed.
		PlayAppButton.gameObject.SetActive (false);

		ContentParent.gameObject.SetActive (true);
		MessageText.text = UserManager.Instance.UpdateRequiredText;
	}

	IEnumerator ShowRecommendedUpdateDialog ()
	{
		UserManager.Instance.UpdateMessageShowed = true;
		if (UserManager.Instance.ImageUpdateRecommendedUrl != string.Empty) {
			yield return StartCoroutine (LoadOneImageFromWEB (UserManager.Instance.ImageUpdateRecommendedUrl, Application.persistentDataPath + "/update.pc"));
		}
			
		MenuController.SlotsButton.gameObject.SetActive (false);
		MenuController.LeaderboardButton.gameObject.SetActive (false);
		MenuController.TournamentsHistoryButton.gameObject.SetActive (false);
		// The play button lets the player dismiss the panel through PlayAppButtonPressed.
		PlayAppButton.gameObject.SetActive (true);

		ContentParent.gameObject.SetActive (true);
		MessageText.text = UserManager.Instance.UpdateRecommendedText;
	}

	/// <summary>
	/// Both dialogs pass the same file name, so each download overwrites the previous file.
	/// </summary>
	IEnumerator LoadOneImageFromWEB (string SourceUrl, string DestFileName)
	{
		string storeFileName = DestFileName;
		Texture2D texture = new Texture2D (2, 2);

		WWW tw = new WWW (SourceUrl);
		yield return tw;
		tw.LoadImageIntoTexture (texture);
		// On an error nothing is written and MessageRawImage stays hidden; a log line is the only
		// trace.
		bool hasError = (tw.error != null);
		tw.Dispose ();
		tw = null;

		if (!hasError) {
			byte[] bytes = texture.EncodeToPNG ();
			System.IO.File.WriteAllBytes (storeFileName, bytes);
			LoadImageFromFile (DestFileName);	
		} else {
			Debug.Log ("ERROR LOAD FILE " + SourceUrl);
		}
		// Only the download texture is destroyed here, because the displayed image uses a separate
		// texture built from the file.
		Destroy (texture);
	}

	/// <summary>
	/// Does nothing when the file is missing; otherwise SetNativeSize sizes the RawImage to the
	/// texture's pixel size.
	/// </summary>
	private void LoadImageFromFile (string FileName)
	{
		if (System.IO.File.Exists (FileName)) {
			byte[] FileData = System.IO.File.ReadAllBytes (FileName);

			Texture2D tex = new Texture2D (2, 2);
			tex.LoadImage (FileData);
			MessageRawImage.texture = tex;
			MessageRawImage.texture.wrapMode = TextureWrapMode.Clamp;
			MessageRawImage.SetNativeSize ();
			MessageRawImage.gameObject.SetActive (true);
		}
	}

	public void UpdateAppButtonPressed ()
	{
		Debug.Log ("UpdateAppButtonPressed");
		// Opens the update URL held on UserManager, then quits the app.
		Application.OpenURL (UserManager.Instance.SlotUpdateUrl);
		Application.Quit ();
	}

	public void PlayAppButtonPressed ()
	{
		Debug.Log ("PlayAppButtonPressed");
		// Reverses the menu hiding done by the dialog coroutines.
		ContentParent.gameObject.SetActive (false);
		MenuController.SlotsButton.gameObject.SetActive (true);
		MenuController.LeaderboardButton.gameObject.SetActive (true);
		MenuController.TournamentsHistoryButton.gameObject.SetActive (true);
	}
}
