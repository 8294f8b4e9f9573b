/*
 * Plain settable properties for one caption notification. Every field is a string except scroll,
 * an int, and none is checked or given a default.
 */
namespace VellaLix.Module.RestAPI
{
    public class CaptionNotify
    {
        public string action { get; set; }
        public string content { get; set; }
        public string location { get; set; }
        public int scroll { get; set; }
        public string fontSize { get; set; }
        public string fontRGB { get; set; }
        public string backgroundRGB { get; set; }
        public string backgroundAlpha { get; set; }
    }
}
