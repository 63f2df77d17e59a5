/*
 * Initializes Unity Ads in Awake. ShowAd plays the default placement, while ShowRewardedAd plays
 * rewardedVideo only when ads are supported and that placement is ready. A finished rewarded view
 * adds 100 to ShopPhase.dosh and saves through the scene's SavingData; skipped or failed views
 * change nothing.
 */
using UnityEngine.Advertisements;
using UnityEngine;
using UnityEngine.UI;

public class PlayRewardedAd : MonoBehaviour
{
   

    void Awake()
    {
        Advertisement.Initialize("YOUR_GAME_ID");
    }

    public void ShowAd()
    {
        Debug.Log(Advertisement.isSupported);
        Advertisement.Show();
    }

    public void ShowRewardedAd()
    {
        if (Advertisement.isSupported && Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;

            if (Advertisement.IsReady("rewardedVideo"))
            {
                Advertisement.Show("rewardedVideo", options);
            }
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                ShopPhase.dosh += 100;
                FindObjectOfType<SavingData>().Save("/playerInfo.dat");
                break;
            case ShowResult.Skipped:
                break;
            case ShowResult.Failed:
                break;
        }
    }

}
