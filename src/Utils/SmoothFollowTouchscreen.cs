using WelmeLin.PlayerCamera;
using UnityEngine;

namespace WelmeLin.Utils
{
    /// <summary>
    /// Eases its screen-space object toward where the target (plus the offset) shows through the active
    /// camera.
    /// </summary>
    public class SmoothFollowTouchscreen : MonoBehaviour
    {
        [SerializeField] private float _speed = 10.0f;

        public Transform Target;
        public Vector3 Offset;

        private void LateUpdate()
        {
            if (Target == null || PlayerViewsManager.Instance == null)
                return;

            var screenPosition = PlayerViewsManager.Instance.ActiveCamera.WorldToScreenPoint(Target.position) + Offset;
            screenPosition.z = 0;
            transform.position = Vector3.Lerp(transform.position, screenPosition, _speed * Time.deltaTime);
        }
    }
}
