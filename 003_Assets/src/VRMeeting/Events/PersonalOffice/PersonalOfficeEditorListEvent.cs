using System.Collections.Generic;

namespace VRMeeting.Events.PersonalOffice
{
    /// <summary>
    /// The offices ticked in the office list editor, in list order: the ticked ones are to be removed.
    /// </summary>
    public class PersonalOfficeEditorListEvent
    {
        /// <summary>
        /// One row of the editor: the office's room id and whether it is ticked.
        /// </summary>
        public class EditorItem
        {
            public string roomId;
            public bool toggle;
        }

        public List<EditorItem> editorList;

        /// <summary>
        /// Keeps the caller's list itself, not a copy, so later changes to it show here.
        /// </summary>
        public PersonalOfficeEditorListEvent(List<EditorItem> inEditorList)
        {
            editorList = inEditorList;
        }
    }
}
