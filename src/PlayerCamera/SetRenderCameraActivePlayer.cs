/*
 * Points a canvas at the VR rig's camera on VR, or the mobile rig's camera on mobile, by default
 * during Awake.
 */
using UnityEngine;
using WelmeLin.Platforms;

namespace WelmeLin.PlayerCamera
{
    public class SetRenderCameraActivePlayer : MonoBehaviour
    {
        [SerializeField] private Canvas _canvas;
        [SerializeField] private bool _setOnAwake = true;

        private void Awake()
        {
            if (_setOnAwake)
                SetRenderCamera();
        }

        public void SetRenderCamera()
        {
            // On VR this is always the gameplay rig, even while the touchscreen view is active.
            if (PlatformManager.IsVr)
                _canvas.worldCamera = PlayerViewsManager.Instance.VrPlayer.Camera;
            else if (PlatformManager.IsMobile)
                _canvas.worldCamera = PlayerViewsManager.Instance.MobilePlayer.Camera;
        }
    }
}
