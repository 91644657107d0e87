/// <summary>
/// One turn of the in-house assistant's chat history: what was said and by whom ("user" or "assistant").
/// </summary>
public class Message
{
    public string content;
    public string role;

    /// <summary>
    /// Both values are stored as given, with no check on role.
    /// </summary>
    public Message(string content, string role)
    {
        this.content = content;
        this.role = role;
    }
}
