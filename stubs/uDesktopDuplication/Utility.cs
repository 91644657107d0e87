// Stand-in for uDesktopDuplication's Utility (Windows mouse input to the real desktop): the cursor position is kept, no input reaches any desktop.
namespace uDesktopDuplication
{
    public static class Utility
    {
        public static int cursorX { get; private set; }
        public static int cursorY { get; private set; }

        public static void setCursorPos(int x, int y) { cursorX = x; cursorY = y; }
        public static void sendMouseLeftDown(int x, int y) => setCursorPos(x, y);
        public static void sendMouseLeftUp(int x, int y) => setCursorPos(x, y);
        public static void sendMouseRightDown(int x, int y) => setCursorPos(x, y);
        public static void sendMouseRightUp(int x, int y) => setCursorPos(x, y);
        public static void sendMouseWheelUp(int x, int y) => setCursorPos(x, y);
        public static void sendMouseWheelDown(int x, int y) => setCursorPos(x, y);
    }
}
