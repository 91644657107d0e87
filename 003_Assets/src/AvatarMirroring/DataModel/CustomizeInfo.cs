namespace AvatarMirroring.DataModel
{
    // The customized avatar's data kinds (the gender values are those of the avatar data's gender field).
    public class CustomizeInfo
    {
        public enum Gender
        {
            /// <summary>
            /// The numbers must match the stored gender field, so they can't be renumbered.
            /// </summary>
            FEMALE = 0,
            MALE = 1,
        }
    }
}
