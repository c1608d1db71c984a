// Stand-in for the Adfurikun SDK's interstitial ad component: prints the ad it would show.
using UnityEngine;

public class AdfurikunUtility : MonoBehaviour
{
    public void showIntersAd(GameObject src, int spot)
    {
        Engine.Print("[Adfurikun] interstitial ad shown (spot " + spot + ")");
    }
}
