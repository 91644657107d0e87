// Stand-in for the Windows speech COM interop (SpeechLib): the code imports the namespace and uses none of its types.
namespace SpeechLib { internal static class SpeechLibPlaceholder { } }
