/// <summary>
/// The input of an in-house assistant request: the data (base64 for audio) and its type.
/// </summary>
public class inputData
{
    public string data;
    public string type;

    /// <summary>
    /// Both values are stored as given, with no check for null or format.
    /// </summary>
    public inputData(string data, string type)
    {
        this.data = data;
        this.type = type;
    }
}
