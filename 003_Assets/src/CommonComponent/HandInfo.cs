/*
 * Serializable per-hand settings: press logic, which controller inputs are used, and an enabled
 * flag.
 */
using System;

namespace CommonComponent
{
    [Serializable]
    public class HandInfo
    {
        public ButtonPressLogic pressLogic;
        public bool useTrigger;
        public bool useGrip;
        public bool useApplicationMenu;
        public bool useTouchPad;
        public bool enabled = true;
    }
}
