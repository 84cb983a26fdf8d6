/*
 * Handles navigation for the menu, garage and level-select scenes. Buttons and the back key load
 * scenes by name. The inspector flags isMenu, isLevelSelect and isGarage choose where Escape
 * leads. While enabled, it also listens for the reward-ad event and credits 500 coins through
 * SaveController when a video with reward id 1 finishes, the id that OpenStore requests.
 */
using UnityEngine;

public class SceneNavigation: MonoBehaviour
{
	public bool isMenu;
	public bool isLevelSelect;
	public bool isGarage;
	public GameObject loading;
    public GameObject ExitObject;
    public GameObject StoreObject;
    public GameObject GiftBtn;
    public GameObject PlusBtn;
    public GameObject ShowMoneyObj;

	public void BackOnClick()
	{
		Application.LoadLevel("Menu");
        RiseSdk.Instance.CloseBanner();
    }

    public void selectmodeBackOnClick()
    {
        // Goes back from mode selection on the GarageController singleton by showing XuanChe and
        // cheku and hiding ModeSelect.
        GarageController._instance.XuanChe.gameObject.SetActive(true);
        GarageController._instance.cheku.gameObject.SetActive(true);
        GarageController._instance.ModeSelect.gameObject.SetActive(false);
        RiseSdk.Instance.CloseBanner();
    }

    // Use this for initialization
    void Start  () 
	{
		// Pause and time scale persist across scene loads, so these are reset in case the scene
		// was reached from a paused state.
		AudioListener.pause = false;
		Time.timeScale = 1;
        if (GiftBtn!= null)
        {
            GiftBtn.SetActive(false);
        }

        if (PlusBtn != null)
        {
            PlusBtn.SetActive(true);
        }
        if (ShowMoneyObj != null)
        {
            ShowMoneyObj.SetActive(true); 
        }
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// The first true flag wins, and with no flag set Escape does nothing.
			if(isMenu)
			{
				Exit();
			}
			else if(isLevelSelect)
			{
				Application.LoadLevel("Garage");
			}
			else if(isGarage)
			{
				Application.LoadLevel("Menu");
			}
		}
	}

	public void Play()
	{
        RiseSdk.Instance.ShowAd("custom");
        if (loading != null)
        {
            loading.SetActive(true);
        }
        Application.LoadLevel("Garage");
	}

	public void Exit()
	{
        RiseSdk.Instance.OnExit();
    }

    public void OpenStore()
    {
        RiseSdk.Instance.ShowRewardAd(1);
    }

    void OnEnable()
    {
        // Removing before adding keeps the handler attached only once, so one finished video
        // cannot pay twice.
        RiseSdkListener.OnRewardAdEvent -= GetFreeCoin;
        RiseSdkListener.OnRewardAdEvent += GetFreeCoin;

    }
    void OnDisable()
    {
        RiseSdkListener.OnRewardAdEvent -= GetFreeCoin;

    }

    void GetFreeCoin( RiseSdk.AdEventType result, int rewardId, string tag)
    {
        // Only a finished reward video pays; other events and unknown reward ids are ignored.

        if(result == RiseSdk.AdEventType.RewardVideoFinished)
        {
            switch(rewardId)
            {

                case 1:
                    SaveController.SavePoints(500);
                    break;

                default:
                    break;
                    

            }
        }
        else
        {

        }
    }
}
