/*
 * Shows 60 levels, ten per page over pages 0–5, using one fixed set of buttons. showSet hides
 * every button, then labels up to ten with 1-based numbers from the given index. It marks levels
 * beyond the saved count with the lock sprite. The arrow handlers move the page and hide the arrow
 * at each end. LevelClick reads the number back from a label and opens that level only when it is
 * unlocked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelector : MonoBehaviour
{
	/// <summary>
	/// Last page index: six pages of ten give 60 levels.
	/// </summary>
	private const int end_page = 5;
	public Button[] levelButtons;
	public GameObject leftArrow;
	public GameObject rightArrow;

	public Sprite lokot;
	public Sprite button;

	public GameObject loading;


	public int TotalLvs;

	private int page;
	

	void Start()
	{
		leftArrow.SetActive(false);
		page = 0;

		showSet(page);		
	}

	public void showSet(int start) {

		int levelNum = start;
		int len = levelButtons.Length;
		for(int i = 0; i < len; i++) {
			levelButtons[i].gameObject.SetActive(false);
		}

		if(start >= page * 10) {
			// For page 5 this gives min(10, 10) = 10, so levels 51–60 show; levelButtons needs at
			// least ten entries.
			len = Mathf.Min(60 - page * 10, 10);
		}
		
		for(int i = 0; i < len; i++) {
			levelButtons[i].gameObject.SetActive(true);

				// start is zero-based: with GetLevels at 3, indices 0–3 (levels 1–4) are open and
				// the rest are locked.
				if(start > SaveController.GetLevels()) {
					levelButtons[i].GetComponent<Image>().sprite = lokot;
					levelButtons[i].image.color = new Color(1f, 1f, 1f, 1f);
					levelButtons[i].GetComponentInChildren<Text>().enabled = false;
					// Child 1 is shown only on locked buttons.
					levelButtons[i].transform.GetChild(1).gameObject.SetActive(true);
				} else {
					levelButtons[i].GetComponent<Image>().sprite = button;
					
					levelButtons[i].image.type = UnityEngine.UI.Image.Type.Sliced;
					levelButtons[i].image.fillCenter = true;

					levelButtons[i].image.color = new Color(1f, 0.925f, 0.317f, 1f);
					levelButtons[i].GetComponentInChildren<Text>().enabled = true;
					levelButtons[i].transform.GetChild(1).gameObject.SetActive(false);
				}

			levelNum++;

			if(levelButtons[i].GetComponentInChildren<Text>() != null) {
				// The label holds the 1-based number, which LevelClick parses back.
				levelButtons[i].GetComponentInChildren<Text>().text = levelNum + "";
			}
			

			start++;
		}

	}

	public void LeftClick()
	{
		rightArrow.SetActive(true);
		
		if(page > 0)
		{
			page--;
		}
		else
		{
			page = 0;
		}

		
		if(page == 0)
		{
			leftArrow.SetActive(false);
		}
		showSet(page * 10);
	}
	
	public void RightClick()
	{
		leftArrow.SetActive(true);
		
		if(page < end_page)
		{
			page++;
		}
		else
		{
			page = end_page;
		}
		
		if(page == end_page)
		{
			rightArrow.SetActive(false);
		}

		showSet(page * 10);
	}

	public void LevelClick(Button button)
	{
		
		int levelN;
		Int32.TryParse(button.GetComponentInChildren<Text>().text,out levelN);
		// Uses the same unlock rule as showSet: a zero-based index at or below the saved level
		// count.
		if((levelN - 1) <= SaveController.GetLevels()) {
			
			if(loading != null)
				loading.SetActive(true);
			// The zero-based index is saved before the scene loads, since the loaded scene reads
			// it.
			SaveController.SaveSelectedLevel(levelN - 1);
			RiseSdk.Instance.CloseBanner();
			RiseSdk.Instance.ShowAd("custom");
			VersionController.LoadVersionScene();
		}

	}
}
