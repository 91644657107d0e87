// Stand-in for the Azure AI Speech SDK (Microsoft.CognitiveServices.Speech): the cloud service can't be reached here,
// so a recognition session starts and stops and no speech is ever recognized.
using System;
using System.Threading.Tasks;
using Microsoft.CognitiveServices.Speech.Audio;

namespace Microsoft.CognitiveServices.Speech
{
    public class SpeechConfig
    {
        public string SubscriptionKey { get; private set; }
        public string Region { get; private set; }
        public string SpeechRecognitionLanguage { get; set; } = "en-US";

        private SpeechConfig() { }

        public static SpeechConfig FromSubscription(string subscriptionKey, string region)
        {
            if (string.IsNullOrEmpty(subscriptionKey)) throw new ArgumentNullException(nameof(subscriptionKey));
            if (string.IsNullOrEmpty(region)) throw new ArgumentNullException(nameof(region));
            return new SpeechConfig { SubscriptionKey = subscriptionKey, Region = region };
        }
    }

    public enum ResultReason
    {
        NoMatch = 0,
        Canceled = 1,
        RecognizingSpeech = 2,
        RecognizedSpeech = 3,
    }

    public enum CancellationReason
    {
        Error = 1,
        EndOfStream = 2,
    }

    public class SpeechRecognitionResult
    {
        public string ResultId { get; }
        public string Text { get; }
        public ResultReason Reason { get; }

        public SpeechRecognitionResult(string resultId, string text, ResultReason reason)
        {
            ResultId = resultId;
            Text = text;
            Reason = reason;
        }
    }

    public class SessionEventArgs : EventArgs
    {
        public string SessionId { get; }

        public SessionEventArgs(string sessionId) { SessionId = sessionId; }
    }

    public class SpeechRecognitionEventArgs : SessionEventArgs
    {
        public SpeechRecognitionResult Result { get; }

        public SpeechRecognitionEventArgs(string sessionId, SpeechRecognitionResult result) : base(sessionId) { Result = result; }
    }

    public class SpeechRecognitionCanceledEventArgs : SpeechRecognitionEventArgs
    {
        public CancellationReason Reason { get; }
        public string ErrorDetails { get; }

        public SpeechRecognitionCanceledEventArgs(string sessionId, SpeechRecognitionResult result, CancellationReason reason, string errorDetails)
            : base(sessionId, result)
        {
            Reason = reason;
            ErrorDetails = errorDetails;
        }
    }

    public class SpeechRecognizer : IDisposable
    {
        public event EventHandler<SpeechRecognitionEventArgs> Recognizing;
        public event EventHandler<SpeechRecognitionEventArgs> Recognized;
        public event EventHandler<SpeechRecognitionCanceledEventArgs> Canceled;
        public event EventHandler<SessionEventArgs> SessionStarted;
        public event EventHandler<SessionEventArgs> SessionStopped;

        private readonly SpeechConfig config;
        private readonly AudioConfig audioConfig;
        private string sessionId;
        private bool disposed;

        public SpeechRecognizer(SpeechConfig speechConfig, AudioConfig audioConfig)
        {
            config = speechConfig ?? throw new ArgumentNullException(nameof(speechConfig));
            this.audioConfig = audioConfig;
        }

        public Task StartContinuousRecognitionAsync()
        {
            if (disposed) throw new ObjectDisposedException(nameof(SpeechRecognizer));
            if (sessionId == null)
            {
                sessionId = Guid.NewGuid().ToString("N");
                SessionStarted?.Invoke(this, new SessionEventArgs(sessionId));
            }
            return Task.CompletedTask;
        }

        public Task StopContinuousRecognitionAsync()
        {
            if (disposed) throw new ObjectDisposedException(nameof(SpeechRecognizer));
            if (sessionId != null)
            {
                string stoppedId = sessionId;
                sessionId = null;
                SessionStopped?.Invoke(this, new SessionEventArgs(stoppedId));
            }
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
