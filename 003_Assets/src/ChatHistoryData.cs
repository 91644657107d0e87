/// <summary>
/// The body of an in-house assistant chat request: the NPC, the new input, the history so far and the output wanted.
/// </summary>
public class ChatHistoryData
{
    public string npcId;
    public inputData chatInput;
    /// <summary>
    /// Stored as given; the array is not copied, so the caller and this object share it.
    /// </summary>
    public object[] history;
    public outputData chatOutput;

    public ChatHistoryData(string npcId, inputData chatInput, object[] history, outputData chatOutput)
    {
        this.npcId = npcId;
        this.chatInput = chatInput;
        this.history = history;
        this.chatOutput = chatOutput;
    }
}
