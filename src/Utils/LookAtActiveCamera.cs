using WelmeLin.PlayerCamera;
using UnityEngine;

namespace WelmeLin.Utils
{
    /// <summary>
    /// Keeps its object turned to the active camera, with its front (its forward axis pointing away) toward it.
    /// </summary>
    public class LookAtActiveCamera : MonoBehaviour
    {
        private Transform _activeCamera;

        private void Start()
        {
            UpdateActiveCamera();
        }

        public void UpdateActiveCamera()
        {
            if (PlayerViewsManager.Instance != null && PlayerViewsManager.Instance.ActiveCamera != null)
                _activeCamera = PlayerViewsManager.Instance.ActiveCamera.transform;
        }

        private void LateUpdate()
        {
            if (_activeCamera == null)
                return;

            transform.LookAt(2 * transform.position - _activeCamera.position);
        }
    }
}
