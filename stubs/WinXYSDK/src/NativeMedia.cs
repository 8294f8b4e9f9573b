// Stand-in for NativeMedia of the WinXYSDK media engine's managed API (WinXYSDKManaged.dll): the audio
// level meters of the capture and render devices. The stand-in carries no audio, so every meter reads silence.
namespace WinXYSDK
{
    public class NativeMedia
    {
        private static readonly NativeMedia sInstance = new NativeMedia();

        public static NativeMedia GetInstance()
        {
            return sInstance;
        }

        /// <summary>The peak level of a capture endpoint, 0..1.</summary>
        public float GetCapturePeakMeter(AudioEndpointOrdinalManaged ordinal)
        {
            return 0f;
        }

        /// <summary>The peak level of the render endpoint, 0..1.</summary>
        public float GetRenderPeakMeter()
        {
            return 0f;
        }

        /// <summary>The energy of the microphone signal sent, 0..127.</summary>
        public int GetMicOutEnergy()
        {
            return 0;
        }
    }
}
