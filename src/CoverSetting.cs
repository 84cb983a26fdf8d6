/*
 * At start, replaces the cover and title sprites with those from VersionController when present.
 * Without a cover image the default sprite stays, and without a title image the title object is
 * hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoverSetting : MonoBehaviour {
    public Image Cover;
    public Image Title;

    // Use this for initialization
    void Start()
    {
        if (VersionController.instance.CoverImage != null)
        {
            Cover.sprite = VersionController.instance.CoverImage;
        }
        if (VersionController.instance.TitleImage != null)
        {
            Title.sprite = VersionController.instance.TitleImage;
        }
        else
        {
            Title.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

}
