/*
 * Loads the build's platform setting on Awake, keeps it in a static that all code reads, and
 * enables XR only for VR.
 */
using UnityEngine.XR;
using WelmeLin.Logs;
using WelmeLin.Utils;


namespace WelmeLin.Platforms
{
    public class PlatformManager : Singleton<PlatformManager>
    {
        /// <summary>
        /// Until Awake runs, CurrentPlatform is default(Platform).
        /// </summary>
        private static Platform _currentPlatform = default(Platform);
        public static Platform CurrentPlatform { get { return _currentPlatform; } set { _currentPlatform = value; } }
        public static bool IsVr { get { return CurrentPlatform == Platform.VR; } }
        public static bool IsMobile { get { return CurrentPlatform == Platform.Mobile; } }

        private BuildPlatformSettings _buildSettings;

        private void Awake()
        {
            // Loaded from a Resources folder; if the asset is missing, _buildSettings is null and
            // the next line throws.
            _buildSettings = UnityEngine.Resources.Load<BuildPlatformSettings>("Builds/BuildSettings");
            _currentPlatform = _buildSettings.CurrentPlatform;
            LogManager.Log("Current platform is " + CurrentPlatform.ToString());

           XRSettings.enabled = IsVr;
        }
    }
}
