// Stand-in for the Azure Speech SDK namespace Microsoft.CognitiveServices.Speech.Transcription, imported by a file that uses none of its types.
namespace Microsoft.CognitiveServices.Speech.Transcription { internal static class TranscriptionPlaceholder { } }
