/*
 * Base component for one chat message row. It caches a note's identifier, text, attached image
 * files, timestamp, sender identifier and sender user, and exposes them through read-only
 * properties. Each setter is virtual, so a subclass can store the value through the base call and
 * then push a formatted form into its own view; the system-message controller does this for text
 * and time. Visibility and layout queries also go through overridable members, so list code can
 * treat every row type alike.
 */
using FriendGraph;
using FriendGraph.Business;
using FriendGraph.Model;
using static FriendGraph.Model.Note;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public abstract class AddressBookChatMessageItemController : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector on each prefab, so list code can tell row kinds apart without type
        /// checks.
        /// </summary>
        [SerializeField] private AddressBookChatMessageItemType itemType;

        public AddressBookChatMessageItemType ItemType { get => itemType; }

        protected string noteIri;

        protected string message;

        protected FriendGraph.Model.Note.File[] imageFiles;

        /// <summary>
        /// Stored raw, exactly as passed in; subclasses do any conversion to display text.
        /// </summary>
        protected long messageTime;

        protected string senderIri;

        protected IBusinessUser member;

        public IBusinessUser Member { get => member; }

        public string Iri { get => noteIri; }

        public string Message { get => message; }

        public FriendGraph.Model.Note.File[] ImagesFiles { get => imageFiles; }

        public string SenderIri { get => senderIri; }

        public virtual void SetNoteIri(string iri)
        {
            noteIri = iri;
        }

        public virtual void SetSenderIri(string iri)
        {
            senderIri = iri;
        }


        public virtual void SetMessage(string message)
        {
            this.message = message;
        }

        public virtual void SetImageFiles(FriendGraph.Model.Note.File[] imageFiles)
        {
            this.imageFiles = imageFiles;
        }

        public virtual void SetMessageTime(long time)
        {
            this.messageTime = time;
        }

        public virtual void SetUser(IBusinessUser user)
        {
            this.member = user;
        }

        /// <summary>
        /// Hides or shows the whole row by toggling its own GameObject.
        /// </summary>
        public virtual void SetVisible(bool value)
        {
            SetGameObjectActive(this.gameObject, value);
        }

        public virtual void ChangeLanguage()
        {
           
        }
        
        /// <summary>
        /// Rows without a layout rectangle report null; subclasses that own one override this.
        /// </summary>
        public virtual RectTransform GetItemRect()
        {
            return null;
        }


        /// <summary>
        /// Does nothing when the object is missing or is already in the requested active state.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf !=value )
            {
                obj.SetActive(value);
            }
        }

    }

}
