/*
 * Stand-in for the ad service SDK's listener: raises the reward-ad event that scripts subscribe to.
 */
using System;

public class RiseSdkListener
{
	public static event Action<RiseSdk.AdEventType, int, string> OnRewardAdEvent;

	public static void Report(RiseSdk.AdEventType type, int rewardId, string tag)
	{
		if (OnRewardAdEvent != null) OnRewardAdEvent(type, rewardId, tag);
	}
}
