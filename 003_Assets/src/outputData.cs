/// <summary>
/// The output asked of the in-house assistant: the answer's language and type.
/// </summary>
public class outputData
{
    public string language;
    public string type;

    /// <summary>
    /// outputLanguage fills language and outputType fills type.
    /// </summary>
    public outputData(string outputLanguage, string outputType)
    {
        language = outputLanguage;
        type = outputType;
    }
}
