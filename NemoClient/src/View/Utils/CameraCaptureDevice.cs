/*
 * Picks the camera to use: one shared instance lists the video capture devices and returns the one
 * whose symbolic link matches the saved choice, else the first.
 */
using System.Linq;
using VellaLix.Service;
using WinXYSDK;

namespace NemoClient.View.Utils
{
    public class CameraCaptureDevice
    {
        private static readonly CameraCaptureDevice mInstance = new CameraCaptureDevice();

        public static CameraCaptureDevice GetInstance()
        {
            return mInstance;
        }

        /// <summary>
        /// The camera the user chose (AppSettingsInfo.videoInID), else the first camera present;
        /// null when there is none.
        /// </summary>
        public MediaDevInfoManaged getPreferedCameraDevice()
        {
            // The ?. turns a missing service into null, which is handled like an empty list below.
            MediaDevInfoManaged[] cameras = NemoServiceFactory.getNemoService()?.GetMediaDevList(MediaDevTypeManaged.MediaDevVideoCapture);
            if (cameras == null || cameras.Length == 0)
            {
                return null;
            }
            string chosen = AppUIState.getIntance().AppSettingsInfo?.videoInID;
            // A null saved id, or one no longer listed, falls back to cameras[0], which is safe
            // because an empty list already returned.
            return cameras.FirstOrDefault(c => c.symbolicLink == chosen) ?? cameras[0];
        }
    }
}
