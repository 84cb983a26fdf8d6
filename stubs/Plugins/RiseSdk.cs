/*
 * Stand-in for the ad service's SDK. Banners and interstitials only log; a reward video finishes
 * at once and reports RewardVideoFinished with its id through RiseSdkListener; OnExit quits.
 */
using UnityEngine;

public class RiseSdk
{
	public enum AdEventType { RewardVideoFinished, RewardVideoClosed, RewardVideoFailed, AdShown, AdClosed }

	static RiseSdk instance;
	public static RiseSdk Instance { get { return instance ?? (instance = new RiseSdk()); } }

	public void Init() { Debug.Log("ads: init"); }
	public void ShowBanner(int position) { Debug.Log("ads: banner " + position); }
	public void CloseBanner() { Debug.Log("ads: banner closed"); }
	public void ShowAd(string tag) { Debug.Log("ads: interstitial " + tag); }
	public void ShowRewardAd(int rewardId)
	{
		Debug.Log("ads: reward video " + rewardId);
		RiseSdkListener.Report(AdEventType.RewardVideoFinished, rewardId, "");
	}
	public void OnExit() { Application.Quit(); }
}
