namespace CommonComponent
{
    public enum VRControllerRenderModelType
    {
        /// <summary>
        /// NotDefined (0) is the value of an unset field. NoDevice is a separate value for a known
        /// absence of a controller.
        /// </summary>
        NotDefined = 0,
        NoDevice,
        Vive,
        Focus,
        FocusFinch,
        Horus,
        Index,
        Oculus,
        OculusQuest,
        Phone,
    }
}
