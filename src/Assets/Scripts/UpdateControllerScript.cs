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


	public void InitUpdateController (MenuControllerScript Delegate)
	{
		MenuController = Delegate;
	}

	public void CheckVersion ()
	{
		if (UserManager.Instance.UpdateMessageShowed) {
			return;
		}	
			
		float CurrentVesion = 0;
		if (!float.TryParse (Application.version, out CurrentVesion)) {
			CurrentVesion = 0;
		}

		float RecommendedMinVersion = 0;
		if (!float.TryParse (UserManager.Instance.RecommendedMinVersion, out RecommendedMinVersion)) {
			RecommendedMinVersion = 0;
		}

		float RequiredMinVersion = 0;
		if (!float.TryParse (UserManager.Instance.RequiredMinVersion, out RequiredMinVersion)) {
			RequiredMinVersion = 0;
		}

		Debug.Log ("CurrentVesion=" + CurrentVesion.ToString () + " RecommendedMinVersion=" + RecommendedMinVersion.ToString () + " RequiredMinVersion=" + RequiredMinVersion.ToString ());

		ContentParent.gameObject.SetActive (false);
		MessageRawImage.gameObject.SetActive (false);
		if ((CurrentVesion != 0) && (RequiredMinVersion != 0) && (CurrentVesion < RequiredMinVersion)) {
			StartCoroutine (ShowRequiredUpdateDialog ());
		} else if ((CurrentVesion != 0) && (RecommendedMinVersion != 0) && (CurrentVesion < RecommendedMinVersion)) {
			StartCoroutine (ShowRecommendedUpdateDialog ());
		}
	}

	IEnumerator ShowRequiredUpdateDialog ()
	{
		UserManager.Instance.UpdateMessageShowed = true;
		if (UserManager.Instance.ImageUpdateRequiredUrl != string.Empty) {
			yield return StartCoroutine (LoadOneImageFromWEB (UserManager.Instance.ImageUpdateRequiredUrl, Application.persistentDataPath + "/update.pc"));
		}
			
		MenuController.SlotsButton.gameObject.SetActive (false);
		MenuController.LeaderboardButton.gameObject.SetActive (false);
		MenuController.TournamentsHistoryButton.gameObject.SetActive (false);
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
		PlayAppButton.gameObject.SetActive (true);

		ContentParent.gameObject.SetActive (true);
		MessageText.text = UserManager.Instance.UpdateRecommendedText;
	}

	IEnumerator LoadOneImageFromWEB (string SourceUrl, string DestFileName)
	{
		string storeFileName = DestFileName;
		Texture2D texture = new Texture2D (2, 2);

		WWW tw = new WWW (SourceUrl);
		yield return tw;
		tw.LoadImageIntoTexture (texture);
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
		Destroy (texture);
	}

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
		Application.OpenURL (UserManager.Instance.SlotUpdateUrl);
		Application.Quit ();
	}

	public void PlayAppButtonPressed ()
	{
		Debug.Log ("PlayAppButtonPressed");
		ContentParent.gameObject.SetActive (false);
		MenuController.SlotsButton.gameObject.SetActive (true);
		MenuController.LeaderboardButton.gameObject.SetActive (true);
		MenuController.TournamentsHistoryButton.gameObject.SetActive (true);
	}
}
