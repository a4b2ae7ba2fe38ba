/*
 * Moves this UI element to the screen point of a world-space target each frame, using the active
 * camera from PlayerViewsManager and refreshing it when the player view changes. The element's
 * Image is enabled only while the camera is within _range of the target. A _range of 0 keeps the
 * element tracking the target, but its image stays hidden except at zero distance.
 */
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class PositionAtWorldObject : MonoBehaviour
    {
        private RectTransform _rectTransform;
        private Image          _image;

        private Camera    _mainCamera;
        private Transform _mainCameraTransform;

        [SerializeField] private Transform _worldTarget;

        [SerializeField] private float _range = 3f;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _image         = GetComponent<Image>();

            // Caches the camera and its transform; OnCameraChanged replaces both when the view
            // changes.
            _mainCamera          = Singleton<PlayerViewsManager>.Instance.ActiveCamera;
            _mainCameraTransform = _mainCamera.transform;
            Singleton<PlayerViewsManager>.Instance.OnPlayerViewChanged += OnCameraChanged;
        }

        private void OnDestroy()
        {
            if (Singleton<PlayerViewsManager>.Instance != null)
            {
                Singleton<PlayerViewsManager>.Instance.OnPlayerViewChanged -= OnCameraChanged;
            }
        }

        private void OnEnable()
        {
            // Hidden on enable until the next UpdatePosition decides visibility from the distance.
            if (_image != null) { _image.enabled = false; }
        }

        private void Update()
        {
            if (_worldTarget == null) { return; }

            UpdatePosition();
        }

        private void OnCameraChanged()
        {
            _mainCamera          = Singleton<PlayerViewsManager>.Instance.ActiveCamera;
            _mainCameraTransform = _mainCamera.transform;
        }

        public void UpdatePosition()
        {
            float distance     = Vector3.Distance (_worldTarget.transform.position, _mainCameraTransform.position);
            var   withinRadius = distance <= _range;

            if (_image != null) { _image.enabled = withinRadius; }

            // With range 3 and distance 4, the image is hidden and the element keeps its last
            // position. With range 0, the element moves at any distance.
            if (withinRadius || _range == 0f)
            {
                // Screen pixel coordinates are assigned directly as the world position. This lines
                // up with the target only where canvas space equals screen pixels, as on an
                // overlay canvas.
                Vector3 screenPos = _mainCamera.WorldToScreenPoint (_worldTarget.position);
                _rectTransform.position = screenPos;
            }
        }

        /// <summary>
        /// Update skips all work while the target is null, so clearing it freezes the element where
        /// it is.
        /// </summary>
        public void SetWorldTarget (Transform worldTarget) { _worldTarget = worldTarget; }
    }
}
