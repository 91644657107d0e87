using System.Collections.Generic;

namespace VRMeeting.Assistant
{
    /// <summary>
    /// The assistant's responses waiting to be shown: the recognized questions, the answer texts and the answer audios, each in arrival order.
    /// </summary>
    public class ResponseInfo
    {
        public class QuestionInfo
        {
            public string QuestionId;
            public string QuestionText;

            public QuestionInfo(string questionId, string questionText)
            {
                QuestionId = questionId;
                QuestionText = questionText;
            }
        }

        private readonly Queue<QuestionInfo> questionTexts = new Queue<QuestionInfo>();
        private readonly Queue<string> answerTexts = new Queue<string>();
        private readonly Queue<byte[]> answerAudios = new Queue<byte[]>();
        /// <summary>
        /// One lock guards all three queues, so the availability check and Clear see them in a
        /// single consistent state.
        /// </summary>
        private readonly object syncRoot = new object();

        public bool IsAnyResponseAvailable
        {
            get
            {
                lock (syncRoot)
                {
                    // The three queues are filled independently, so a question may be waiting
                    // while no answer text or audio has arrived yet.
                    return questionTexts.Count > 0 || answerTexts.Count > 0 || answerAudios.Count > 0;
                }
            }
        }

        public void EnqueueQuestionText(string questionId, string questionText)
        {
            lock (syncRoot)
            {
                questionTexts.Enqueue(new QuestionInfo(questionId, questionText));
            }
        }

        public void EnqueueAnswerText(string answerText)
        {
            lock (syncRoot)
            {
                answerTexts.Enqueue(answerText);
            }
        }

        public void EnqueueAnswerAudio(byte[] answerAudio)
        {
            lock (syncRoot)
            {
                answerAudios.Enqueue(answerAudio);
            }
        }

        /// <summary>
        /// Each count is only a snapshot and can change before the next call. Dequeue through the
        /// Try methods and check for null instead.
        /// </summary>
        public int GetQuestionTextResponseCount()
        {
            lock (syncRoot)
            {
                return questionTexts.Count;
            }
        }

        public int GetAnswerTextResponseCount()
        {
            lock (syncRoot)
            {
                return answerTexts.Count;
            }
        }

        public int GetAnswerAudioResponseCount()
        {
            lock (syncRoot)
            {
                return answerAudios.Count;
            }
        }

        /// <summary>
        /// Returns null on an empty queue instead of throwing. A null that was enqueued looks the
        /// same as an empty queue.
        /// </summary>
        public QuestionInfo TryDequeueQuestionText()
        {
            lock (syncRoot)
            {
                return questionTexts.Count > 0 ? questionTexts.Dequeue() : null;
            }
        }

        public string TryDequeueAnswerText()
        {
            lock (syncRoot)
            {
                return answerTexts.Count > 0 ? answerTexts.Dequeue() : null;
            }
        }

        public byte[] TryDequeueAnswerAudio()
        {
            lock (syncRoot)
            {
                return answerAudios.Count > 0 ? answerAudios.Dequeue() : null;
            }
        }

        /// <summary>
        /// All three queues are emptied under one lock, so no reader sees one queue cleared and
        /// another not.
        /// </summary>
        public void Clear()
        {
            lock (syncRoot)
            {
                questionTexts.Clear();
                answerTexts.Clear();
                answerAudios.Clear();
            }
        }
    }
}
