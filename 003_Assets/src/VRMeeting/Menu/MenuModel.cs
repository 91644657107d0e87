namespace VRMeeting.Menu
{
    // Base of the data side of a menu; each MenuController creates its own in CreateMenuModel().
    public class MenuModel
    {
    }
}
