using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

public class CheckBlockControllerScript : MonoBehaviour {
    public GameObject RootPanelObject;
    public Text TitleText;
    public Text DescText;
    public Text OpenText;
    public string NextSceneName = "FirstScene";

    // Use this for initialization
    void Start () {
        //1 --- disable Blocking UI
        RootPanelObject.SetActive (false);

        //2 --- set Crypto Key of AntiCheatProject
        ObscuredPrefs.CryptoKey = CSlotMachineBase.AntiCheatCryptoKey;

        //4 --- изменить размер экрана
        GameObject.Find ("MainCamera").GetComponent<Camera> ().aspect = CSlotMachineBase.DisplayAspect;

        //5 --- send request to movetraffic
        StartCoroutine (LoadingBlockSettings (delegate(string json, bool IsSuccesfully) {
            if(IsSuccesfully)
            {
                MoveTrafficDTO Value = JsonConvert.DeserializeObject<MoveTrafficDTO>(ClearResult(json));
                if(Value.is_banned == 1)
                {
                    //blocked
                    ObscuredPrefs.SetBool("BLOCK_IsBlocked", true);
                    ObscuredPrefs.SetString("BLOCK_link_app_name", Value.link_app_name);
                    ObscuredPrefs.SetString("BLOCK_link_store_url", Value.link_store_url);
                    ObscuredPrefs.SetString("BLOCK_lang_title", Value.lang_title);
                    ObscuredPrefs.SetString("BLOCK_lang_desc", Value.lang_desc);
                    ObscuredPrefs.SetString("BLOCK_lang_open", Value.lang_open);
                    ObscuredPrefs.Save();
                    ShowBlockDialog ();
                }
                else
                {
                    //not blocked
                    StartCoroutine(ReStoreCreditsInNewApp(delegate(string jsonRest, bool IsSuccesfullyRest) {
                        if(IsSuccesfullyRest)
                        {
                            RestoreTrafficDTO RValue = JsonConvert.DeserializeObject<RestoreTrafficDTO>(ClearResult(jsonRest));
                            long current_credits = ObscuredPrefs.GetLong("Credits", 1000L);
                            if(RValue.credits > current_credits)
                            {
                                ObscuredPrefs.SetLong("Credits", RValue.credits);
                                Debug.Log("save credits " + RValue.credits);
                            }
                        }

                        //release the Block Processing flag
                        ObscuredPrefs.SetBool("BLOCK_IsBlocked", false);
                        ObscuredPrefs.Save();

                        //go to next scene
                        SceneManager.LoadScene (NextSceneName);
                    }));
                }
            }
            else
            {
                //can't process movetraffic
                if(ObscuredPrefs.GetBool("BLOCK_IsBlocked", false))
                {
                    //repeat show block dialog
                    ShowBlockDialog ();
                }
                else
                {
                    SceneManager.LoadScene (NextSceneName);
                }
            }
        }));
    }

    private void ShowBlockDialog()
    {
        string app_name = ObscuredPrefs.GetString("BLOCK_link_app_name");
        TitleText.text = ObscuredPrefs.GetString ("BLOCK_lang_title").Replace ("APP_NAME", app_name);
        DescText.text = ObscuredPrefs.GetString ("BLOCK_lang_desc").Replace ("APP_NAME", app_name);
        OpenText.text = ObscuredPrefs.GetString ("BLOCK_lang_open");
        RootPanelObject.SetActive (true);
    }

    public void InstallLinkAppPressed()
    {
        string storeAppUrl = ObscuredPrefs.GetString("BLOCK_link_store_url");

        StartCoroutine (StoreCreditsInBlockApp (delegate(bool IsSuccesfully) {
            //open app.Store page for download block app
            if(storeAppUrl != string.Empty)
            {
#if UNITY_EDITOR
#else
                Application.OpenURL(storeAppUrl);
#endif
            }
        }));
    }

    #region Server requests

    /// <summary>
    /// Load block settings from server
    /// </summary>
    public IEnumerator LoadingBlockSettings(Action<string, bool> Callback)
    {
        string url = Setting.ServerUrl + "movetraffic_checkblock.php";
        WWWForm form = new WWWForm();
        form.AddField("bundle_id", Application.bundleIdentifier);
        form.AddField("product_name", Application.productName);
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        form.AddField("country", CountryCode.ToCountryCode(Application.systemLanguage));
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

    public IEnumerator StoreCreditsInBlockApp(Action<bool> Callback)
    {
        long credits = ObscuredPrefs.GetLong("Credits", 1000L);
        string url = Setting.ServerUrl + "movetraffic_store.php";
        WWWForm form = new WWWForm();
        form.AddField("bundle_id", Application.bundleIdentifier);
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
        form.AddField("credits", credits.ToString());
        form.AddField("rand", System.Guid.NewGuid().ToString());
        WWW w = new WWW(url, form);
        yield return w;
        
        if(w.error == null)
        {
            w.Dispose();
            Callback(true);
        }
        else
        {
            Debug.Log("Error=" + w.error);
            w.Dispose();
            Callback(false);
        }
    }    

    public IEnumerator ReStoreCreditsInNewApp(Action<string, bool> Callback)
    {
        long current_credits = ObscuredPrefs.GetLong("Credits", 1000L);
        string url = Setting.ServerUrl + "movetraffic_restore_in_new.php";
        WWWForm form = new WWWForm();
        form.AddField("bundle_id", Application.bundleIdentifier);
        form.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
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

    #endregion
    private string ClearResult(string Value)
    {
        string result = Value.Replace ('[', ' ');
        result = result.Replace (']', ' ');
        return result;
    }

    // Update is called once per frame
    void Update () {
        if(Input.GetKeyUp(KeyCode.Escape))
            Application.Quit();
    }
}
