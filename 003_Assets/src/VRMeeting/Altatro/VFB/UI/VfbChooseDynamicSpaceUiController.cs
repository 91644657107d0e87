/*
 * Controls a step where the user picks one meeting space from a generated list, optionally
 * narrowed by a container dropdown. Item creation, filtering and drawing are passed to the view;
 * the controller holds only the chosen space, and the next button is enabled exactly when that
 * choice is not null. The button is rechecked on enable and on selection, and the choice is
 * dropped when an unavailable-space event arrives while the controller is enabled. The container
 * dropdown toggles open and closed, and picking an entry filters the list by its container token
 * and closes the menu.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Altatro.VFB.Events;

namespace VRMeeting.Altatro.VFB.UI {

  public class VfbChooseDynamicSpaceUiController : MonoBehaviour {

    [SerializeField] VfbChooseDynamicSpaceUiView view;

    /// <summary>
    /// Null means nothing chosen; SelectTargetSpace sets it and the unavailable event clears it.
    /// </summary>
    private OrgMeetingAndTypeModel selectedMeetingData;

    #region unity function
    private void OnEnable() {
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnEnable][Enter]");
      EventBus.StartListeningEvent<VfbCheckSelectedSpaceUnavailableEvent>(OnVfbCheckSelectedSpaceUnavailableEvent);
      // Refreshes the button when the panel reopens, since the stored choice survives disable.
      CanEnableNextBtn();
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnEnable][Leave]");
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<VfbCheckSelectedSpaceUnavailableEvent>(OnVfbCheckSelectedSpaceUnavailableEvent);
    }
    #endregion

    #region API
    public void GenerateSpaceItems(DateTime inStartTime, DateTime inEndTime, CallbackDefs.VoidDelegate inCb) {
      Debug.Log("[VfbChooseDynamicSpaceUiController][GenerateSpaceItems][Enter]");
      view.GenerateSpaceItems(inStartTime, inEndTime, inCb);
      Debug.Log("[VfbChooseDynamicSpaceUiController][GenerateSpaceItems][Leave]");
    }

    public void FilterRoomItem(string customScene) {
      Debug.Log("[VfbChooseDynamicSpaceUiController][FilterRoomItem]: " + customScene);
      view.FilterRoomItem(customScene);
    }

    public void ClearSpaceItems() {
      Debug.Log("[VfbChooseDynamicSpaceUiController][ClearSpaceItems][Enter]");
      view.ClearSpaceItems();
      Debug.Log("[VfbChooseDynamicSpaceUiController][ClearSpaceItems][Leave]");
    }

    public void RegisterClickSpaceItemCb(CallbackDefs.ObjDelegate inCb) {
      Debug.Log("[VfbChooseDynamicSpaceUiController][RegisterClickSpaceItemCb][Enter]");
      view.RegisterClickSpaceItemCb(inCb);
      Debug.Log("[VfbChooseDynamicSpaceUiController][RegisterClickSpaceItemCb][Leave]");
    }

    public void SelectTargetSpace(OrgMeetingAndTypeModel inSelect) {
      Debug.Log("[VfbChooseDynamicSpaceUiController][SelectTargetSpace][Enter]");
      selectedMeetingData = inSelect;
      // check enable next btn here
      CanEnableNextBtn();
      // The button state is updated before the view marks the chosen item.
      view.SelectTargetSpace(inSelect);
      Debug.Log("[VfbChooseDynamicSpaceUiController][SelectTargetSpace][Leave]");
    }

    private void CanEnableNextBtn() {
      Debug.Log("[VfbChooseDynamicSpaceUiController][CanEnableNextBtn][Enter]");
      if (null != selectedMeetingData) {
        Debug.Log("[VfbChooseDynamicSpaceUiController][CanEnableNextBtn] set next btn enabled");
        view.SetNextBtnEnable(true);
      } else {
        view.SetNextBtnEnable(false);
      }
      Debug.Log("[VfbChooseDynamicSpaceUiController][CanEnableNextBtn][Leave]");
    }
    #endregion

    #region event
    private void OnVfbCheckSelectedSpaceUnavailableEvent(VfbCheckSelectedSpaceUnavailableEvent inEvent) {
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnVfbCheckSelectedSpaceUnavailableEvent][Enter]");
      // After this, a new SelectTargetSpace call is needed before the next button turns on again.
      selectedMeetingData = null;
      view.SetNextBtnEnable(false);
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnVfbCheckSelectedSpaceUnavailableEvent][Leave]");
    }
    #endregion

    #region UI event
    public void OnDropDownListForContainerClick() {
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnDropDownListForContainerClick][Enter]");
      if (view.IsDropDownListMenuForContainerShowing()) {
        Debug.Log("[VfbChooseDynamicSpaceUiController][OnDropDownListForContainerClick] IsDropDownListMenuForContainerShowing");
        view.HideDropDownListMenuForContainer();
      } else {
        view.ShowDropDownListMenuForContainer();
        // The selection callback is registered each time the menu opens.
        view.RegisterSelectContainerCb(
          new CallbackDefs.ObjDelegate(OnSelectContainerItemClick)
        );
      }
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnDropDownListForContainerClick][Leave]");
    }

    public void OnSelectContainerItemClick(object inObj) {
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnSelectContainerItemClick][Enter]");

      // A null object casts to null and hits the check below; an object of another type throws
      // InvalidCastException here.
      OrgMeetingTokenAndName tempContainerData = (OrgMeetingTokenAndName)inObj;
      if (null == tempContainerData) {
        Debug.LogError("[VfbChooseDynamicSpaceUiController][OnSelectContainerItemClick] tempContainerData is null");
        return;
      }
      Debug.Log("[VfbChooseDynamicSpaceUiController][OnSelectContainerItemClick] tempContainerToken : " + tempContainerData.token);
      // An empty or null token removes the container filter and shows every item.
      if (string.IsNullOrEmpty(tempContainerData.token)) {
        view.ShowAllItems();
      } else {
        view.ShowItemsWhichBelongToContainer(tempContainerData.token);
      }
      // The label takes the entry's name in both cases, including the unfiltered entry.
      view.SetSelectedContainerText(tempContainerData.name);

      view.HideDropDownListMenuForContainer();

      Debug.Log("[VfbChooseDynamicSpaceUiController][OnSelectContainerItemClick][Leave]");
    }
    #endregion
  }
}
