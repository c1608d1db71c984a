// Stand-in for the game's AdMob manager (banner and interstitial ads): prints the ad it would show.
using UnityEngine;

public class AdmobManager : SingletonMonoBehaviour<AdmobManager>
{
    private void Awake()
    {
        // One manager lives across scenes, like the other managers of the title scene.
        if (this != Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(gameObject);
    }

    public void ShowBannerAd()
    {
        Engine.Print("[AdMob] banner ad shown");
    }

    public void HideBannerAd()
    {
        Engine.Print("[AdMob] banner ad hidden");
    }

    public void ShowInterstitialAd()
    {
        Engine.Print("[AdMob] interstitial ad shown");
    }
}
