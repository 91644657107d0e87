/*
 * Acts as a recyclable list cell that forwards the chat, note and highlight deadline from the
 * dataset helper to its item controller.
 */
using System;
using UnityEngine;
using PolyAndCode.UI;
using VRMeeting.PDS.API;
using FriendGraph.Business;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class AddressBookRsrRecycleListItemHelper : MonoBehaviour, ICell
    {
        [SerializeField]
        AddressBookRsrListItemController itemController = null;

        public void ConfigureCell(IBusinessChat chat, IBusinessNote note, float highLightTime, System.Action<IBusinessNote> selectedCallback)
        {
            // itemController has no null check, so it must be assigned in the prefab.
            itemController.SetItemInfo(chat, note, highLightTime);
        }
    }
}
