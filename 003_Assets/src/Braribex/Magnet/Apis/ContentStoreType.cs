namespace Braribex.Magnet.Apis
{
    // Store a content is sold in (None when the console names one this version does not know).
    public enum ContentStoreType
    {
        /// <summary>
        /// Converter drops every store that converts to None, so StoreList never holds None.
        /// </summary>
        None,
        Infinity
    }
}
