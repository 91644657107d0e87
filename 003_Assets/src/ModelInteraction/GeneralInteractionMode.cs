namespace ModelInteraction
{
    // What the general object interaction handles do to the object.
    public enum GeneralInteractionMode
    {
        Move,
        Rotate,
        Scale
    }
}
