/*
 * Rebuilds streamed server replies into answer text and base64 audio, then raises events on the
 * common event bus. AddResponse queues incoming text lines, and a coroutine started on enable
 * drains them in arrival order through HandleResponses. The first line of a reply holds JSON with
 * the answer and the start of the audio. Later lines are raw audio chunks that collect in
 * completeAudio until one of them closes the JSON string.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using VRMeeting.Events.Assistant;


public class SolveRelResponseController : MonoBehaviour
{
    protected const string TAG = "SolveRelResponseController";
    
    /// <summary>
    /// Lines waiting for the coroutine, oldest first. AddResponse fills it and ClearResponses
    /// empties it.
    /// </summary>
    private Queue<string> responseQueue = new Queue<string>();
    private IEnumerator handleResponsesIEnumerator;

    /// <summary>
    /// Holds the base64 audio gathered across lines when the first JSON line arrives cut off. It is
    /// decoded only once the closing line comes.
    /// </summary>
    private StringBuilder completeAudio = new StringBuilder();

    private void OnEnable()
    {
        // Stops any earlier loop, so that after re-enabling only one coroutine drains the queue.
        if (handleResponsesIEnumerator != null)
        {
            StopCoroutine(handleResponsesIEnumerator);
            handleResponsesIEnumerator = null;
        }
        handleResponsesIEnumerator = StartHandleResponses();
        StartCoroutine(handleResponsesIEnumerator);
    }

    private IEnumerator StartHandleResponses()
    {
        while (true)
        {
            if (responseQueue.Count > 0)
            {
                Debug.Log($"[{TAG}][StartHandleResponses] responseQueue.Count: {responseQueue.Count}");
                var response = responseQueue.Dequeue();
                // Waiting on HandleResponses keeps lines strictly in order. With its own frame
                // yield plus the one below, at most one line is handled every two frames.
                yield return HandleResponses(response);
            }
            yield return null;
        }
    }
    
    
    private IEnumerator HandleResponses(string response)
    {
        if(response.StartsWith("data: {\"language\":"))
        {
            string jsonResponse = response.Substring("data: ".Length);
            bool hasAudioAndClosed;
            // A header line cut off mid-audio lacks the closing quote and brace, so these are
            // appended to make parseable JSON. The flag records whether the audio is already
            // whole.
            if(jsonResponse.EndsWith("\"}"))
            {
                hasAudioAndClosed = true;
            }
            else
            {
                hasAudioAndClosed = false;
                jsonResponse += "\"}";
            }
            
            var responseObject = JsonConvert.DeserializeObject<ResponseContent>(jsonResponse);
            if(responseObject != null)
            {
                var answer = responseObject.answer;
                var audio = responseObject.audio;
                
                Debug.Log($"[{TAG}][HandleResponses] answer: {answer}");
                SolveRelAssistantController.Prev_Answer = answer;

                if (!string.IsNullOrEmpty(answer))
                {
                    Debug.Log($"[{TAG}][HandleResponses] SaveAnswerTextResponseEvent");
                    CommonComponent.EventBus.TriggerEvent(new SaveAnswerTextResponseEvent(answer));
                }
                
                if (!string.IsNullOrEmpty(audio))
                {
                    // The audio value is expected as a header, a comma, then base64, as in a data
                    // URL. Only the part after the first comma is kept.
                    string data = audio.Split(',')[1];

                    if (hasAudioAndClosed)
                    {
                        CommonComponent.EventBus.TriggerEvent(new SaveAudioResponseEvent(System.Convert.FromBase64String(data)));
                    }
                    else
                    {
                        // Starts a fresh buffer so leftovers from an earlier reply are not mixed
                        // into this one.
                        completeAudio.Clear();
                        completeAudio.Append(data);
                    }
                }
            }
            else
            {
                Debug.Log($"[{TAG}][HandleResponses] responseObject is null");
            }
            
        }
        else if(response.EndsWith("\"}"))
        {
            // The closing line ends with the JSON string's quote and brace. Dropping those two
            // characters, so that xyz"} becomes xyz, leaves pure base64 to append before decoding.
            string lastChunk = response.Remove(response.Length - 2);
            completeAudio.Append(lastChunk);
            CommonComponent.EventBus.TriggerEvent(new SaveAudioResponseEvent(System.Convert.FromBase64String(completeAudio.ToString())));
        }
        else
        {
            // A middle chunk with no terminator is buffered as is.
            completeAudio.Append(response);
        }
        
        yield return null;
    }

    private class ResponseContent {
        public string answer { get; set; }
        public string language { get; set; }
        public string audio { get; set; }
    }
    
    public void AddResponse(string response)
    {
        responseQueue.Enqueue(response);
        Debug.Log($"[{TAG}][AddResponse] responseQueue.Count: {responseQueue.Count}");
    }

    /// <summary>
    /// Only pending lines are dropped; completeAudio keeps any partial audio.
    /// </summary>
    public void ClearResponses()
    {
        responseQueue.Clear();
        Debug.Log($"[{TAG}][ClearResponses] responseQueue Clear.");
    }

}
