// Stand-in for the speech-to-text service that the app's non-streaming recogniser sends a sentence to (Google Cloud Speech's
// speech:recognize, which the server setting's speechToTextUrl names): no language is understood; the host gives the line
// that the user says (RecogniseSpeech), and the next sentence the app sends with a voice in it is answered with that line.
// A sentence without a voice, or with no line given, is answered with no results, as the service does.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Backend;

public partial class BackendServer
{
    // the lines the user says, in order
    private readonly Queue<string> spokenLines = new Queue<string>();

    /// <summary>The host's side: the line that the user says next, which the service recognises in the next voice it is sent.</summary>
    public void RecogniseSpeech(string line)
    {
        lock (gate) spokenLines.Enqueue(line);
    }

    // Answers the request when it is the service's route (key: the api path in lower case); null otherwise.
    private partial Reply RouteSpeech(Req q, string key);

    private partial Reply RouteSpeech(Req q, string key)
    {
        if (key != "speech:recognize")
        {
            return null;
        }
        string content = (string)q.Json["audio"]?["content"];
        if (content == null)
        {
            return new Reply(400, Raw(new JObject { ["error"] = new JObject { ["code"] = 400, ["message"] = "No audio" } }).Body);
        }
        if (!HasVoice(Convert.FromBase64String(content)) || spokenLines.Count == 0)
        {
            return Raw(new JObject());
        }
        var alternative = new JObject { ["transcript"] = spokenLines.Dequeue(), ["confidence"] = 0.9 };
        return Raw(new JObject { ["results"] = new JArray(new JObject { ["alternatives"] = new JArray(alternative) }) });
    }

    // Whether the WAV (16-bit PCM) holds a sound above the microphone's noise.
    private static bool HasVoice(byte[] wav)
    {
        for (int i = 44; i + 1 < wav.Length; i += 2)
        {
            if (Math.Abs((int)BitConverter.ToInt16(wav, i)) > 300)
            {
                return true;
            }
        }
        return false;
    }
}
