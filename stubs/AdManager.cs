// Stand-in for the ad service's AdManager (global namespace): shows no ad, logs and counts each request.
// Written for this project; no rendering/audio/physics engine and no network.
using UnityEngine;

public class AdManager
{
    public static AdManager adInstance { get; } = new AdManager();
    public int InterstitialsShown { get; private set; }
    public int RewardedRequests { get; private set; }
    public int InterstitialRequests { get; private set; }

    public void ShowInterstitial(bool isReward) { InterstitialsShown++; Debug.Log("Ad: interstitial shown (" + isReward + ")"); }
    public void RequestRewardBasedVideo() { RewardedRequests++; Debug.Log("Ad: rewarded video requested"); }
    public void RequestInterstitial() { InterstitialRequests++; Debug.Log("Ad: interstitial requested"); }
}
