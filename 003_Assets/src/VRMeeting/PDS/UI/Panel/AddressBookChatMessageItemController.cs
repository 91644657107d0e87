/*
 * Abstract base for one chat message entry. It holds the message's note IRI, sender IRI, text,
 * image files, timestamp and member relationship. Each value is set through a virtual setter, so a
 * subclass can override the setter to also refresh its visuals. SetVisible switches the item's
 * GameObject on or off. ChangeLanguage does nothing here, and GetItemRect returns null.
 */
using UnityEngine;
using FriendGraph;
using FriendGraph.Model;
using ReadyPlayerMe.Core;

namespace VRMeeting.PDS.UI.Panel
{
    using Note = FriendGraph.Model.Note;

    public abstract class AddressBookChatMessageItemController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the Inspector and exposed only through a read-only property, so code cannot
        /// change an item's type at runtime.
        /// </summary>
        [SerializeField] private AddressBookChatMessageItemType itemType;
        public AddressBookChatMessageItemType ItemType { get { return itemType; } }

        protected string noteIri = null;
        public string Iri { get { return noteIri; } }

        protected string message = null;
        public string Message { get { return message; } }

        protected Note.File[] imageFiles = null;
        public Note.File[] ImagesFiles { get { return imageFiles; } }

        /// <summary>
        /// Unlike the other fields, the timestamp has no public getter, so only subclasses can read
        /// it.
        /// </summary>
        protected long messageTime = 0;
        protected string senderIri = null;
        public string SenderIri { get { return senderIri; } }

        protected IUserRelationship member = null;
        public IUserRelationship Member { get { return member; } }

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

        public virtual void SetImageFiles(Note.File[] imageFiles)
        {
            this.imageFiles = imageFiles;
        }

        public virtual void SetMessageTime(long time)
        {
            messageTime = time;
        }

        public virtual void SetUser(IUserRelationship user)
        {
            member = user;
        }

        public virtual void SetVisible(bool value)
        {
            SetGameObjectActive(gameObject, value);
        }

        public virtual void ChangeLanguage()
        {
        }

        public virtual RectTransform GetItemRect()
        {
            // Unless a subclass overrides this, callers get null and must check for it before
            // using the rect.
            return null;
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            // Does nothing for a null object, and skips SetActive when the object is already in
            // the requested state.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
