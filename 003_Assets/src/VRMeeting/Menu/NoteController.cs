namespace VRMeeting.Menu
{
    // Base of the note menus (speech-to-text note, screen capture note): save, share and close buttons.
    public abstract class NoteController : MenuController
    {
        protected virtual void OnDestroy()
        {
        }

        public virtual void OnSaveButtonClick()
        {
        }

        public virtual void OnShareButtonClick()
        {
        }

        // A closed note is gone: it is hidden, then destroyed.
        public virtual void OnCloseButtonClick()
        {
            Close(() =>
            {
                // The close callback may run after this note was already destroyed; Unity's
                // overloaded null check then skips a second Destroy.
                if (null != this && null != gameObject)
                {
                    Destroy(gameObject);
                }
            });
        }
    }
}
