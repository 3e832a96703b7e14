/*
 * Test harness for cross-promo ads. It keeps an app identifier in PlayerPrefs, which can be edited
 * through an input field, and passes it to CrossPromo. At start it requests a video in-cut and
 * prepares the video once it has loaded. Public handlers show, hide or request interstitials and
 * video in-cuts, or reload the scene.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using GlobalAdsService;
using UnityEngine.SceneManagement;
using CrossPromoSystem;

public class TestAd : MonoBehaviour
{
    public Text LogTxt;
    public InputField InputField;

    /// <summary>
    /// Falls back to com.example.testapp when nothing is stored under TestIdentifier.
    /// </summary>
    private string Identifier { get => PlayerPrefs.GetString("TestIdentifier", "com.example.testapp"); set => PlayerPrefs.SetString("TestIdentifier", value); }

    private void Awake()
    {
        InputField.onValueChanged.AddListener(ChangeIdentifier);
        InputField.text = Identifier;

    }

    void Start()
    {
        Debug.Log("Identifier: " + Identifier);

        CrossPromo.Init();
        CrossPromo.Identifier = Identifier;
        CrossPromo.RequestVideoInCut();

        // When the in-cut reports it has loaded, the handler prepares it with no callback.
        CrossPromo.OnVideoIncutLoaded += PrepareVideoInCut;


    }

    private void PrepareVideoInCut()
    {
        CrossPromo.PrepareVideoInCut(null);
    }

    private void OnDisable()
    {
        CrossPromo.OnVideoIncutLoaded -= PrepareVideoInCut;
        // Both handlers are removed from the static CrossPromo events here, so they do not stay
        // attached after this object is disabled.
        CrossPromo.OnInterstitialLoaded -= CrossPromo.ShowInterstitial;
    }

    public void ShowVideo()
    {
        CrossPromo.ShowVideoInCut();
    }

    public void ShowInter()
    {
        CrossPromo.RequestInterstitial();
        // The handler is attached once, however often the button is pressed.
        CrossPromo.OnInterstitialLoaded -= CrossPromo.ShowInterstitial;
        CrossPromo.OnInterstitialLoaded += CrossPromo.ShowInterstitial;

    }

    public void HideVideo()
    {
        CrossPromo.HideVideoInCut();
    }

    public void HideInter()
    {
        CrossPromo.HideInterstitial();
    }

    public void RestartScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    public void ChangeIdentifier(string id)
    {
        // Empty input is ignored, so clearing the field keeps the last stored identifier.
        if (!String.IsNullOrEmpty(id))
        {
            Identifier = id;
            CrossPromo.Identifier = id;
        }
    }

    public void LogMasage(string masage)
    {
        LogTxt.text = masage;
    }
}
