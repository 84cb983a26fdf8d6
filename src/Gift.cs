/*
 * Fills a two-item reward dialog from one delimited string and pays coins when an item is clicked.
 * SetData splits its input into twelve fields, six per item: icon key, title, description, coin
 * amount, button text and url. It then picks each icon sprite from the icon key. An item whose url
 * is not "unityads" pays at once and clears its amount. A "unityads" item only parks its amount in
 * coins, which VideoRewarded pays after the rewarded ad that PlayVideo requests through RiseSdk.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Gift : MonoBehaviour
{
    public GameObject gift_dialog;
	public GameObject awarded_panel;		//领取奖励界面
	public Sprite icon_video;
	public Sprite icon_download;
	public Sprite icon_follow;
	public Sprite icon_heart;

	public Image item1_icon;
	public Text	 item1_title;
	public Text item1_description;
	public Text item1_button;
	public Image item2_icon;
	public Text item2_title;
	public Text item2_description;
	public Text item2_button;

	public int coins1;
	public int coins2;
	/// <summary>
	/// Pending reward between a video item click and VideoRewarded.
	/// </summary>
	int coins;

	public string icon1 = string.Empty;
	public string title1 = string.Empty;
	public string description1 = string.Empty;
	public string button1 = string.Empty;
	public string url1 = string.Empty;

	public string icon2 = string.Empty;
	public string title2 = string.Empty;
	public string description2 = string.Empty;
	public string button2 = string.Empty;
	/// <summary>
	/// Defaults to "unityads", so before SetData runs, item 2 takes the video path.
	/// </summary>
	public string url2 = "unityads";





	public void HideAllDialogs()				//隐藏所有页面
    {
		awarded_panel.SetActive(false);
        gift_dialog.SetActive(false);
    }
	public void HideAwardedDialog()
	{
		awarded_panel.SetActive(false);
	}
    public void ShowGiftsDialog()
    {
        gift_dialog.SetActive(true);
		awarded_panel.SetActive(false);
    }
	public void ShowAwardedDialog() 			//显示领取奖励界面
	{
		awarded_panel.SetActive(true);
	}

	public void SetData(string data) {		//数据传入
		// StringSplitOptions.None keeps empty fields, so every value stays at its fixed position.
		// Fewer than twelve pieces throws IndexOutOfRangeException before any label changes.
		string[] data_arrs = data.Split(new string[] {"<->"}, System.StringSplitOptions.None);
		icon1 = data_arrs[0];
		title1 = data_arrs[1];
		description1 = data_arrs[2];
		try {
			// TryParse returns false instead of throwing and leaves coins1 at 0, so "abc" gives a
			// 0-coin reward.
			int.TryParse(data_arrs[3], out coins1);
		} catch {

		}
		button1 = data_arrs[4];
		url1 = data_arrs[5];

		icon2 = data_arrs[6];
		title2 = data_arrs[7];
		description2 = data_arrs[8];
		try {
			int.TryParse(data_arrs[9], out coins2);
		} catch {
			
		}
		button2 = data_arrs[10];
		url2 = data_arrs[11];


		// Any unknown key, including an empty one, falls back to the video icon.
		if(icon1 == "download") {
			item1_icon.sprite = icon_download;
		} else if(icon1 == "follow") {
			item1_icon.sprite = icon_follow;
		} else if(icon1 == "heart") {
			item1_icon.sprite = icon_heart;
		} else {
			item1_icon.sprite = icon_video;
		}
		item1_title.text = title1;
		item1_description.text = description1;
		item1_button.text = button1;

		if(icon2 == "download") {
			item2_icon.sprite = icon_download;
		} else if(icon2 == "follow") {
			item2_icon.sprite = icon_follow;
		} else if(icon2 == "heart") {
			item2_icon.sprite = icon_heart;
		} else {
			item2_icon.sprite = icon_video;
		}
		item2_title.text = title2;
		item2_description.text = description2;
		item2_button.text = button2;
	}

	public void Item1Click() {
		if(url1 != "unityads") {
			SaveController.SavePoints(coins1);
			// Clearing the amount makes a repeated click pay 0 points.
			coins1 = 0;
			ShowAwardedDialog();
		} else {
			// Nothing is paid here; the amount waits for VideoRewarded.
			coins = coins1;
		}
	}

	public void Item2Click() {
		if(url2 != "unityads") {
			SaveController.SavePoints(coins2);
			coins2 = 0;
			ShowAwardedDialog();
		} else {
			coins = coins2;
		}
	}

	public void VideoRewarded() {
		SaveController.SavePoints(coins);
		ShowAwardedDialog();
		// Resetting after payment means a second reward callback pays 0 points.
		coins = 0;
	}

	public void PlayVideo() {
		RiseSdk.Instance.ShowRewardAd(1);
	}

	void SuccessPlay(){
		// Grants a fixed 100 points.
		SaveController.SavePoints(100);
	}
}
