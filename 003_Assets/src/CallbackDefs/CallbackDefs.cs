namespace CallbackDefs
{
    // Common callback signatures for web requests and UI helpers.
    public delegate void VoidDelegate();
    public delegate void StringDelegate(string inData);
    public delegate void ObjDelegate(object inObj);
    public delegate void DownloadTextureDelegate(byte[] inData, string inFilePath);
}
