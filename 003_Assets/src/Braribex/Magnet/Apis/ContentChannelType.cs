namespace Braribex.Magnet.Apis
{
    // Channel a content is offered in (None when the console names one this version does not know).
    public enum ContentChannelType
    {
        /// <summary>
        /// First member, so also the default of an unset channel field.
        /// </summary>
        None,
        TellemexStore,
        TellemexArcade,
        TellemexSubscription,
        Amazon
    }
}
