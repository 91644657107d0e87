namespace Braribex.Magnet.Apis
{
    // Value type of a user event property.
    public enum UserEventPropertyType
    {
        /// <summary>
        /// String is value 0. The order fixes each type's number.
        /// </summary>
        String,
        Bool,
        Double,
        Float,
        Integer,
        Long
    }
}
