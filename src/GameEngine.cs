/*
 * Loads the build settings in Awake and starts with a platform answer that reports no update.
 * Start replaces that answer with the server's when a platform URL is set. The location property
 * records the player's screen and shows an interstitial advert at half time. The class also adds
 * the affiliate token to store links and asks for a store review.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The game's central manager: build settings, the platform server's answer, the screen the
/// player is on and the store links.
/// </summary>
public class GameEngine : GameEngineSingleton<GameEngine>
{
    public static BuildConfiguration buildConfiguration;
    public static PlatformResponse platformResponse;

    private string _location;

    public string location
    {
        get { return _location; }
        set
        {
            _location = value;
            // Only the exact string "HalfTime" shows an advert, and setting it again shows
            // another.
            if (_location == "HalfTime")
            {
                GameEngineAds.ShowInterstitial();
            }
        }
    }

    void Awake()
    {
        TextAsset textAsset = Resources.Load<TextAsset>("BuildConfiguration");
        buildConfiguration = JsonUtility.FromJson<BuildConfiguration>(textAsset.text);
        // The default answer is there from Awake, so it stands when no URL is set or the request
        // fails.
        platformResponse = new PlatformResponse(PlayerProfile.VERSION, PlatformResponse.STATUS_NO_UPDATE);
    }

    void Start()
    {
        if (!string.IsNullOrEmpty(buildConfiguration.platformURL))
        {
            StartCoroutine(LoadPlatformResponse(buildConfiguration.platformURL));
        }
    }

    IEnumerator LoadPlatformResponse(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // On failure the answer from Awake is kept.
        if (www.error != null)
        {
            Debug.Log("GameEngine: platform request failed " + www.error);
            yield break;
        }

        platformResponse = JsonUtility.FromJson<PlatformResponse>(www.text);
        Debug.Log("GameEngine: platform version " + platformResponse.versionInformation.desktop.version
            + " " + platformResponse.versionInformation.desktop.status);
    }

    public string MakeAffiliateLink(string url)
    {
        string token = buildConfiguration.affiliateToken;
        if (string.IsNullOrEmpty(token))
            return url;

        // For example, "a?x=1" with token "t" gives "a?x=1&at=t", and "a" gives "a?at=t".
        return url + (url.Contains("?") ? "&" : "?") + "at=" + System.Uri.EscapeDataString(token);
    }

    public void AskToRateApp()
    {
        UnityEngine.iOS.Device.RequestStoreReview();
    }
}
