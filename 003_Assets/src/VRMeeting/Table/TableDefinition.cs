/*
 * Table shape and size enums in which None and Null are aliases of NotDefined, value 0, so all
 * three compare equal.
 */
namespace VRMeeting.Table
{
    public enum TableShape
    {
        NotDefined = 0,
        Universal,
        Custom,
        None = NotDefined,
        Null = NotDefined,
    };

    public enum TableSize
    {
        NotDefined = 0,
        Small,
        Medium,
        Large,
        Auditorium,
        Custom,
        None = NotDefined,
        Null = NotDefined,
    };
}
