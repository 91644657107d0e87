// Stand-in for BRARIBEX.Speech.Caption, one caption line that the speech SDK reports.
namespace BRARIBEX.Speech
{
    public class Caption
    {
        public string uid;
        public string userName;
        public string text;
        public string language;
        public bool isFinal;
        public long timestamp;
    }
}
