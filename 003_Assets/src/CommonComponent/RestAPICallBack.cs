namespace CommonComponent
{
    /// <summary> Called with the parsed reply of a REST request. </summary>
    public delegate void RestAPICallBack(JSONObject result);
}
