using FriendGraph;
using FriendGraph.Model;
using VRMeeting.AddressBook;

namespace VRMeeting
{
    // What the address book (community service) supports in this run, and its small helpers.
    public static class AddressBookUtils
    {
        /// <summary>
        /// Rich text tag pair wrapped around the matched part of the text.
        /// </summary>
        private const string HIGHLIGHT_BEGIN = "<mark=#FAAF3F6A>";
        private const string HIGHLIGHT_END = "</mark>";

        // Friend graph (friends, chats). Turned off in viewer mode.
        public static bool IsSupportFriendGraph = true;

        // The business community service. Turned off where it is not offered.
        public static bool IsSupportBusinessCommunity = true;

        /// <summary>
        /// Chat features are available when either the friend graph or the business community
        /// service is on.
        /// </summary>
        public static bool isSupportChatFuncs
        {
            get { return IsSupportFriendGraph || IsSupportBusinessCommunity; }
        }

        /// <summary>
        /// Compares sender and current user by Iri. False when the note, its sender, the data
        /// manager or Me is missing. An empty Iri never counts as mine, so two empty Iris do not
        /// match.
        /// </summary>
        public static bool IsNoteSendByMe(INote note)
        {
            if (note == null || note.Sender == null)
            {
                return false;
            }

            VRMeetingAddressBookDataManager addressBook = VRMeetingAddressBookDataManager.instance;
            if (addressBook == null || addressBook.Me == null)
            {
                return false;
            }

            return !string.IsNullOrEmpty(note.Sender.Iri) && note.Sender.Iri == addressBook.Me.Iri;
        }

        // Marks the first match of the keyword (case insensitive) in the text.
        public static string GenerateHighlightText(string text, string keyword)
        {
            // Text shorter than the keyword cannot contain it, so it is returned unchanged.
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(keyword) || text.Length < keyword.Length)
            {
                return text;
            }

            int startIndex = text.ToLower().IndexOf(keyword.ToLower());
            if (startIndex < 0)
            {
                return text;
            }

            // Taken from the original text so its casing is kept. Example: "Hello World" with
            // "world" gives "Hello " + HIGHLIGHT_BEGIN + "World" + HIGHLIGHT_END.
            string matched = text.Substring(startIndex, keyword.Length);
            return text.Remove(startIndex, keyword.Length).Insert(startIndex, HIGHLIGHT_BEGIN + matched + HIGHLIGHT_END);
        }
    }
}
