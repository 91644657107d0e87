/*
 * Displays one public space list entry: topic, time range, org name, and either a placeholder or a
 * downloaded cover image. ShowDefaultImg keeps the placeholder and cover image in opposite states,
 * and SetCoverImg turns the cover on whenever a texture is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Altatro.VFB.UI {

  public class SinglePublicSpaceItemView : MonoBehaviour {

    [SerializeField] TextMeshProUGUI topicText;
    [SerializeField] TextMeshProUGUI openStartAndEndTimeText;
    [SerializeField] TextMeshProUGUI orgNameText;
    [SerializeField] RawImage coverImg;
    [SerializeField] GameObject defaultImgGo;

    public void SetTopicText(string inStr) {
      Debug.Log("[SinglePublicSpaceItemView][SetTopicText]");
      topicText.text = inStr;
    }

    public void SetOrgName(string inStr) {
      Debug.Log("[SinglePublicSpaceItemView][SetOrgName]");
      orgNameText.text = inStr;
    }

    public void SetOpenAndEndTime(string inStr) {
      Debug.Log("[SinglePublicSpaceItemView][SetOpenAndEndTime]");
      openStartAndEndTimeText.text = inStr;
    }

    /// <summary>
    /// Turns the cover on but leaves the placeholder as it is, so callers follow it with
    /// ShowDefaultImg(false).
    /// </summary>
    public void SetCoverImg(Texture2D inTex) {
      Debug.Log("[SinglePublicSpaceItemView][SetCoverImg]");

      coverImg.texture = inTex;
      // set active when image is downloaded
      coverImg.gameObject.SetActive(true);
    }

    public void ShowDefaultImg(bool inShow) {
      Debug.Log("[SinglePublicSpaceItemView][ShowDefaultImg] inShow : " + inShow);
      defaultImgGo.SetActive(inShow);
      // hide this if show default image
      coverImg.gameObject.SetActive(!inShow);
    }
  }
}
