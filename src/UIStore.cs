/*
 * Closing only deactivates this object, so it can be enabled again; the purchase callback passes a
 * fixed 30 to SaveController.SavePoints, ignoring the ID it receives.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIStore : MonoBehaviour{
	void Start () {

	}

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// 购买按钮
    /// </summary>
    public void StoreClick(int ID)
    {
    }

    public void CloseClick()
    {
        this.gameObject.SetActive(false);
    }

    #region 购买时的回调

    private void PayOnsuccess(string Id)
    {
        SaveController.SavePoints(30);
    }
    #endregion
}
