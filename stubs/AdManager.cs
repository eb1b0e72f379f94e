// Stand-in for the ad service's AdManager (global namespace): shows no ad, logs each request.
// Written for this project; no rendering/audio/physics engine and no network.
using UnityEngine;

public class AdManager
{
    public static AdManager adInstance { get; } = new AdManager();

    public void ShowInterstitial(bool isReward) => Debug.Log("Ad: interstitial shown (" + isReward + ")");
    public void RequestRewardBasedVideo() => Debug.Log("Ad: rewarded video requested");
    public void RequestInterstitial() => Debug.Log("Ad: interstitial requested");
}
