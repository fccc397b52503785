/*
 * Asks the server for a cross-promotion offer, downloads its banner image to a local file, loads
 * the image into a RawImage and plays the animator's "open" trigger. This runs after a delay on
 * start, or on the first Escape press when ShowOnExit is set. In that exit mode,
 * ProcessShowingOnExit makes every failure path and the close button quit the application.
 * ConnectId is kept in ObscuredPrefs between runs and sent with each offer request. Pressing the
 * open button reports the click using CrossPromoLogId and then opens the store URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json;
using CodeStage.AntiCheat.ObscuredTypes;

public class CrossPromoControllerScript : MonoBehaviour {
    public bool ShowOnExit = false;
    /// <summary>
    /// Set once by Update and never cleared. It also switches the is_exit field sent to the server.
    /// </summary>
    private bool ProcessShowingOnExit = false;
    public RawImage BannerImage;
    private Animator CrossPromoAnimator;
    private Texture2D BannerPicTexture;
    private string StoreAppUrl;
    private long ConnectId;
    private long CrossPromoLogId;
    public bool ShowOnStart = true;
    public float Delay = 1.0f;
    // Use this for initialization
    void Start () {
        // The key is set before reading ConnectId so the stored value decodes with the same key it
        // was written with. ConnectId is 0 if it was never stored.
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;
        ConnectId = ObscuredPrefs.GetLong("ConnectId");
        CrossPromoAnimator = this.GetComponent<Animator>();
        if(ShowOnStart)
        {
            StartCoroutine(DelayAction(Delay, delegate{              
                ShowCrossPromoBanner();
            }));
        }
    }

    public void ShowCrossPromoBanner()
    {
        StartCoroutine(GetCrossPromoDTO(delegate(string json, bool IsSuccesfully) {
            if(IsSuccesfully)
            {
                // ClearResult turns brackets into spaces, so a one-element array such as [{...}]
                // parses as a single object. An empty "[]" becomes whitespace, which deserializes
                // to null and is handled below.
                CrossPromoDTO Value = JsonConvert.DeserializeObject<CrossPromoDTO>(ClearResult(json));
                if(Value == null)
                {
                    // no promo in the answer
                    if(ProcessShowingOnExit)
                    {
                        Application.Quit();
                    }
                    return;
                }
                StoreAppUrl = Value.store_url;
                CrossPromoLogId = Value.crosspromo_log_id;
                // ConnectId is saved even when the offer turns out incomplete and no banner is
                // shown.
                ConnectId = Value.connect_id;
                ObscuredPrefs.SetLong("ConnectId", ConnectId);
                ObscuredPrefs.Save();

                // All five fields must be set; one zero id or one empty URL is enough to skip the
                // banner.
                if(!string.IsNullOrEmpty(Value.banner_url) && !string.IsNullOrEmpty(Value.store_url) && Value.connect_id != 0 && Value.crosspromo_id != 0 && Value.crosspromo_log_id != 0)
                {
                    ShowBanner(Value.banner_url);
                }
                else
                {
                    if(ProcessShowingOnExit)
                    {
                        Application.Quit();
                    }
                }
            }
            else
            {
                if(ProcessShowingOnExit)
                {
                    Application.Quit();
                }
            }
        }));
    }

    public void OpenAppButtonPressed()
    {
        // The click report runs in the background while the store page opens in the same frame,
        // without waiting for the report.
        StartCoroutine(BannerClicked());
        //open app.Store page for download crosspromo app
        if(StoreAppUrl != string.Empty)
        {
            Application.OpenURL(StoreAppUrl);
        }
    }

    public void CloseButtonPressed()
    {
        if(ProcessShowingOnExit)
        {
            Application.Quit();
        }
        else
        {
            CrossPromoAnimator.SetTrigger("close");
        }
    }

    /// <summary>
    /// Show banner on screen
    /// </summary>
    /// <param name="BannerUrl">Banner URL.</param>
    private void ShowBanner(String BannerUrl)
    {
        // Uses a fixed file name, so each download overwrites the previous banner.
        string bannerLocalFileName = Application.persistentDataPath + "/banner.dat";
        StartCoroutine(LoadBannerFromInet(BannerUrl, bannerLocalFileName, delegate(bool hasError) {
            if(!hasError)
            {
                LoadBannerFromFile(bannerLocalFileName);
                // The ad banner is hidden only once the image has loaded successfully.
                ZalsaNia.Ads.Instance.Banner.Hide();
                CrossPromoAnimator.SetTrigger("open");
            }
            else
            {
                if(ProcessShowingOnExit)
                {
                    Application.Quit();
                }
            }            
        }));
    }

    #region Server requests

    /// <summary>
    /// Load banner image and save it to a local file
    /// </summary>
    /// <param name="SourceUrl">Source URL.</param>
    /// <param name="BannerLocalFileName">Banner local file name.</param>
    /// <param name="_Callback">_ callback.</param>
    private IEnumerator LoadBannerFromInet(string SourceUrl, string BannerLocalFileName, Action<bool> _Callback)
    {
        // The 2x2 size is only a placeholder; LoadImageIntoTexture replaces it with the size of
        // the downloaded image.
        Texture2D texture = new Texture2D(2, 2);
        WWW tw = new WWW(SourceUrl);
        yield return tw;
        tw.LoadImageIntoTexture(texture);
        // The error is checked after loading, so a failed download writes no file and reports
        // hasError = true.
        bool hasError = (tw.error != null);
        tw.Dispose();
        tw = null;
        
        if(!hasError)
        {
            // The image is re-encoded as PNG whatever its source format was.
            var bytes = texture.EncodeToPNG();
            File.WriteAllBytes(BannerLocalFileName, bytes);
        }
        // This temporary texture is freed here; the displayed texture is a separate one loaded
        // back from the file.
        Destroy (texture);
        _Callback(hasError);
    }

    private void LoadBannerFromFile(string BannerLocalFileName)
    {
        // The display texture is created once and reused on later shows.
        if(BannerPicTexture == null){
            BannerPicTexture = new Texture2D(2, 2);
        }

        byte[] fileData = File.ReadAllBytes(BannerLocalFileName);
        BannerPicTexture.LoadImage(fileData);
        BannerImage.texture = BannerPicTexture;
    }

    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds (_DeltaTime);
        _Callback ();
    }

    public IEnumerator GetCrossPromoDTO(Action<string, bool> Callback)
    {
        string url = Setting.ServerUrl + "crosspromo_get.php";
        WWWForm form = new WWWForm();
        form.AddField("bundle_id", Application.bundleIdentifier);
        form.AddField("product_name", Application.productName);
        form.AddField("connect_id", ConnectId.ToString());
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        form.AddField("country", CountryCode.ToCountryCode(Application.systemLanguage));
        if(ProcessShowingOnExit)
        {
            // Tells the server whether the request comes from the exit flow.
            form.AddField("is_exit", 1);
        }
        else
        {
            form.AddField("is_exit", 0);
        }
        // A fresh GUID makes every request body different.
        form.AddField("rand", System.Guid.NewGuid().ToString());
        WWW w = new WWW(url, form);
        yield return w;

        if(w.error == null)
        {
            string json = w.text;
            w.Dispose();
            Callback(json, true);
        }
        else
        {
            Debug.Log("Error=" + w.error);
            w.Dispose();
            Callback(string.Empty, false);
        }
    }

    private string ClearResult(string Value)
    {
        string result = Value.Replace ('[', ' ');
        result = result.Replace (']', ' ');
        return result;
    }

    public IEnumerator BannerClicked()
    {
        string url = Setting.ServerUrl + "crosspromo_bannerclick.php";
        WWWForm form = new WWWForm();
        form.AddField("CrossPromoLogId", CrossPromoLogId.ToString());
        form.AddField("rand", System.Guid.NewGuid().ToString());
        WWW w = new WWW(url, form);
        yield return w;
        w.Dispose();
    }

    #endregion

    void Update () {
        if(ShowOnExit)
        {
            // The flag check stops repeated Escape presses from starting more requests while the
            // first one is still pending.
            if(Input.GetKeyUp(KeyCode.Escape) && !ProcessShowingOnExit)
            {
                ProcessShowingOnExit = true;
                ShowCrossPromoBanner();       
            }
        }
    }
}
