// Stand-in for the Adfurikun SDK's rewarded movie ad component: prints the ad it would play and answers with REWARD.
using System.Collections;
using UnityEngine;

public class AdfurikunMovieRewardUtility : MonoBehaviour
{
    public enum ADF_MovieStatus { NONE, PREPARE, READY, REWARD, ERROR, END }

    // Passed back in MovieRewardCallback, as the SDK passes its app id and ad spot.
    public string appId = "adfurikun-stand-in";
    public string spot = "0";

    private GameObject srcObject;

    // The object that gets MovieRewardCallback(ArrayList { status, appId, spot }).
    public void setMovieRewardSrcObject(GameObject obj)
    {
        srcObject = obj;
    }

    // A movie is always ready here.
    public bool isPreparedMovieReward()
    {
        return true;
    }

    public void playMovieReward()
    {
        Engine.Print("[Adfurikun] movie reward ad played (spot " + spot + ")");
        if (srcObject != null)
        {
            srcObject.SendMessage("MovieRewardCallback", new ArrayList { (int)ADF_MovieStatus.REWARD, appId, spot });
        }
    }
}
