using UnityEngine.Advertisements;

/// <summary>
/// Interstitial adverts. Listeners of OnShowInterstitial pause the game while the advert shows.
/// </summary>
public static class GameEngineAds
{
    public delegate void OnShowInterstitialDelegate();
    public static event OnShowInterstitialDelegate OnShowInterstitial;

    public static void ShowInterstitial()
    {
        Advertisement.Show();
        if (OnShowInterstitial != null)
        {
            OnShowInterstitial();
        }
    }
}
