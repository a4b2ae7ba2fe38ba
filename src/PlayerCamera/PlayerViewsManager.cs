/*
 * Creates the player camera rigs for the current platform and tracks which one is in use. Awake
 * loads prefabs from Resources: one mobile rig, or on VR a gameplay rig plus two touchscreen rigs.
 * It parents them, inactive, under a named scene object. Start then shows the gameplay view
 * through SetPlayerView. CurrentView and ActiveCamera resolve from the platform and the stored
 * view type, and OnPlayerViewChanged notifies listeners after each switch.
 */
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.Platforms;

namespace WelmeLin.PlayerCamera
{
    public class PlayerViewsManager : Singleton<PlayerViewsManager>
    {
        [SerializeField] private string _mobilePlayerResource = "Player/Prefabs/Mobile Player";
        [SerializeField] private string _vrPlayerResource = "Player/Prefabs/VR Player";
        [SerializeField] private string _touchscreenPlayerResource = "Player/Prefabs/Touchscreen Camera";
        [SerializeField] private string _vrOnlyTouchscreenPlayerResource = "Player/Prefabs/VR Only Touchscreen Camera";
        [SerializeField] private string _playerViewsParentName = "_Persistent Player";

        private PlayerView _mobilePlayer;
        private PlayerView _vrPlayer;
        private PlayerView _touchscreenPlayer;
        private PlayerView _vrOnlyTouchscreenPlayer;

        private PlayerViewType _currentViewType;

        public PlayerView MobilePlayer { get { return _mobilePlayer; } }
        public PlayerView VrPlayer { get { return _vrPlayer; } }
        public PlayerView TouchscreenPlayer { get { return _touchscreenPlayer; } }
        public PlayerView VrOnlyTouchscreenPlayer { get { return _vrOnlyTouchscreenPlayer; } }

        public event System.Action OnPlayerViewChanged;

        /// <summary>
        /// On VR, the Gameplay view maps to the VR rig and any other view type to the touchscreen
        /// rig; every non-VR platform gets the mobile rig.
        /// </summary>
        public PlayerView CurrentView
        {
            get
            {
                if (PlatformManager.IsVr)
                    return (_currentViewType == PlayerViewType.Gameplay) ? _vrPlayer : _touchscreenPlayer;
                else
                    return _mobilePlayer;
            }
        }

        public Camera ActiveCamera
        {
            get
            {
                if (PlatformManager.IsVr)
                    return (_currentViewType == PlayerViewType.Gameplay) ? _vrPlayer.Camera : _touchscreenPlayer.Camera;
                else
                    return _mobilePlayer.Camera;
            }
        }

        /// <summary>
        /// Any platform other than mobile returns null here.
        /// </summary>
        public Camera GuidedCamera
        {
            get
            {
                if (PlatformManager.IsMobile)
                    return _mobilePlayer.Camera;
                else 
                    return null;
            }
        }

        private void Awake()
        {
            InstantiatePlayerPrefabs();
        }

        void Start()
        {
            SetPlayerView(PlayerViewType.Gameplay);
        }

        void InstantiatePlayerPrefabs()
        {
            if (PlatformManager.IsMobile)
            {
                _mobilePlayer = InstantiatePrefab(_mobilePlayerResource).GetComponent<PlayerView>();
            }
            else if (PlatformManager.IsVr)
            {
                _vrPlayer = InstantiatePrefab(_vrPlayerResource).GetComponent<PlayerView>();
                _touchscreenPlayer = InstantiatePrefab(_touchscreenPlayerResource).GetComponent<PlayerView>();
                _vrOnlyTouchscreenPlayer = InstantiatePrefab(_vrOnlyTouchscreenPlayerResource).GetComponent<PlayerView>();
            }

        }

        GameObject InstantiatePrefab(string prefabName)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            GameObject go = Instantiate<GameObject>(prefab);
            // The parent is looked up by name on every call, so a scene object named by
            // _playerViewsParentName must exist.
            go.transform.parent = GameObject.Find(_playerViewsParentName).transform;
            // Setting parent keeps the world position, so the prefab's local position and rotation
            // are copied back to place the rig relative to its parent.
            go.transform.localPosition = prefab.transform.localPosition;
            go.transform.localRotation = prefab.transform.localRotation;
            go.SetActive(false);
            return go;
        }

        public void ToggleCameraMovement(bool canMove, bool reset)
        {
            // Only a reset request with movement allowed acts; every other combination leaves the
            // camera unchanged.
            if (canMove && reset)
                ResetCamera();
        }

        public void ResetCamera()
        {
            if (_mobilePlayer == null)
                return;

            // Disabled first so the shake animation no longer drives the transform values set
            // below.
            _mobilePlayer.Camera.GetComponent<Animator>().enabled = false; // Stopping camera shake animation
            _mobilePlayer.Camera.transform.localPosition = Vector3.zero;
            _mobilePlayer.Camera.transform.localEulerAngles = new Vector3(0f, -90f, 0f);
            _mobilePlayer.Camera.transform.localScale = Vector3.one;
        }

        public void SetPlayerView(PlayerViewType viewType)
        {
            if (PlatformManager.IsMobile)
            {
                _mobilePlayer.gameObject.SetActive(true);
            }
            else if (PlatformManager.IsVr)
            {
                // The Touchscreen view shows both touchscreen rigs and hides the VR rig; Gameplay
                // does the reverse.
                _vrPlayer.gameObject.SetActive(viewType == PlayerViewType.Gameplay);
                _touchscreenPlayer.gameObject.SetActive(viewType == PlayerViewType.Touchscreen);
                _vrOnlyTouchscreenPlayer.gameObject.SetActive(viewType == PlayerViewType.Touchscreen);
            }

            // Stored before the event fires, so handlers that read CurrentView or ActiveCamera get
            // the new view.
            _currentViewType = viewType;

            if (OnPlayerViewChanged != null)
                OnPlayerViewChanged();
        }
    }
}
