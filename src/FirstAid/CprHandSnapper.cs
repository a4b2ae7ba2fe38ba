/*
 * Swaps the player's hands for a single interlocked-hands object during CPR. In VR, StartCpr turns
 * on per-frame monitoring that shows the object and hides both hand meshes once either tracked
 * palm comes within _snapRange of it, and reverts once both palms leave; StopCpr ends monitoring
 * and hides it. On other platforms StartCpr simply shows the object.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprHandSnapper : MonoBehaviour
    {
        [SerializeField] private GameObject _interlockedHands;
        private bool _showingInterlockedHands;
        private bool _isMonitoring;

        [SerializeField] private float _snapRange = 0.5f;

        /// <summary>
        /// Read from the singleton on every access rather than cached.
        /// </summary>
        private Transform _rightLeapMotionHandTarget =>
            Singleton<PlayerReferencesManager>.Instance.VrPlayerHandPalmRight;

        private Transform _leftLeapMotionHandTarget =>
            Singleton<PlayerReferencesManager>.Instance.VrPlayerHandPalmLeft;

        private SkinnedMeshRenderer _rightLeapMotionHandMesh =>
            Singleton<PlayerReferencesManager>.Instance.VrPlayerHandMeshRight;

        private SkinnedMeshRenderer _leftLeapMotionHandMesh =>
            Singleton<PlayerReferencesManager>.Instance.VrPlayerHandMeshLeft;

        public void StartCpr()
        {
            if (PlatformManager.IsVr)
            {
                _isMonitoring = true;
            }
            else
            {
                ToggleInterlockedHands(true);
            }
        }

        public void StopCpr()
        {
            if (PlatformManager.IsVr)
            {
                _isMonitoring = false;
                // Reset so the next StartCpr begins from the hidden state.
                _showingInterlockedHands = false;
            }

            ToggleInterlockedHands(false);
        }

        private void Update()
        {
            if (!_isMonitoring) return;

            float distanceToRightHand = Vector3.Distance(_rightLeapMotionHandTarget.transform.position,
                _interlockedHands.transform.position);
            float distanceToLeftHand = Vector3.Distance(_leftLeapMotionHandTarget.transform.position,
                _interlockedHands.transform.position);

            // Showing needs one palm in range but hiding needs both out: with _snapRange 0.5,
            // right at 0.4 and left at 0.9 shows the hands, and they stay shown until the right
            // palm also passes 0.5.
            if (!_showingInterlockedHands)
            {
                // check if we should show the interlocked hands
                if (distanceToRightHand <= _snapRange || distanceToLeftHand <= _snapRange)
                {
                    _showingInterlockedHands = true;
                    ToggleInterlockedHands(true);
                }
            }
            else
            {
                // check if we should hide the interlocked hands
                if (distanceToRightHand > _snapRange && distanceToLeftHand > _snapRange)
                {
                    _showingInterlockedHands = false;
                    ToggleInterlockedHands(false);
                }
            }
        }

        /// <summary>
        /// Public because the touchscreen assessments call it directly; in VR the player's own hand
        /// meshes are hidden while the interlocked pair shows.
        /// </summary>
        public void ToggleInterlockedHands(bool state)
        {
            _interlockedHands.SetActive(state);

            if (PlatformManager.IsVr)
            {
                _rightLeapMotionHandMesh.enabled = !state;
                _leftLeapMotionHandMesh.enabled = !state;
            }
        }
    }
}
