// Stand-in for the speech-to-text service that the app's non-streaming recogniser sends a sentence to (Google Cloud Speech's
// speech:recognize, which the server setting's speechToTextUrl names): no language is understood; the host gives the line
// that the user says (RecogniseSpeech), and the next sentence the app sends with a voice in it is answered with that line.
// A sentence without a voice, or with no line given, is answered with no results, as the service does.
// Also the natural language service's sentiment analysis (Google Cloud Natural Language's documents:analyzeSentiment, which
// the server setting's naturalLanguageUrl names): the host gives the sentiment of a line (SetSentiment, a score from -1,
// negative, to 1, positive); a text is answered with that score for the whole and for its sentence, a line given none is
// answered neutral (0).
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

    // the sentiment score of each line the host gives
    private readonly Dictionary<string, float> sentiments = new Dictionary<string, float>();

    /// <summary>The host's side: the sentiment that the language service finds in the line (-1 negative to 1 positive).</summary>
    public void SetSentiment(string line, float score)
    {
        lock (gate) sentiments[line] = score;
    }

    // Answers the request when it is the service's route (key: the api path in lower case); null otherwise.
    private partial Reply RouteSpeech(Req q, string key);

    private partial Reply RouteSpeech(Req q, string key)
    {
        if (key == "documents:analyzesentiment")
        {
            string text = (string)q.Json["document"]?["content"] ?? "";
            var sentiment = new JObject { ["score"] = sentiments.TryGetValue(text, out float score) ? score : 0f, ["magnitude"] = Math.Abs(score) };
            var sentence = new JObject { ["text"] = new JObject { ["content"] = text, ["beginOffset"] = 0 }, ["sentiment"] = sentiment.DeepClone() };
            return Raw(new JObject { ["documentSentiment"] = sentiment, ["language"] = (string)q.Json["document"]?["language"], ["sentences"] = new JArray(sentence) });
        }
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
