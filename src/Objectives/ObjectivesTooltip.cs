/*
 * World-space objective label that follows a target, turns invisible when that target is too close
 * to the camera, and shows a radial progress fill. Show loads the objective's text, icon and
 * target and activates the label. Hide waits one second, then ForceHide clears and deactivates it.
 * For progress objectives, Update copies their percentage into the fill each frame. Reaching 1, or
 * an explicit OnCompleted call, marks it done once, plays a sound and stops the following.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine.Serialization;

namespace WelmeLin.Objectives
{
    public class ObjectivesTooltip : MonoBehaviour
    {
        [HideInInspector] public Objective Objective;
        
        [SerializeField] private Image _iconImage;
        [SerializeField] private Text _objectiveText;
        [SerializeField] private Image _radialFillImage;
        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private SmoothFollow _smoothFollow;
        /// <summary>
        /// Distance from target to camera at or below which the tooltip is made fully transparent;
        /// e.g. 0.3 hides it while the target is within 0.3 units.
        /// </summary>
        [SerializeField] private float _minimumShowDistance = 0.3f;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _appearedAudioClip;
        [SerializeField] private AudioClip _completedAudioClip;

        private float _progressPercentage;
        private bool _isCompleted;
        private IProgressObjective ProgressObjective;
        private Coroutine _hideCoroutine;
        private Transform _activeCameraTransform;
        /// <summary>
        /// Full height above the target; OffsetToActiveCameraPosition scales it down as the camera
        /// comes closer.
        /// </summary>
        private Vector3 _positionOffset = new Vector3(0, 0.3f, 0);
        private Transform _target;

        public void Start()
        {
            // The camera is cached here and again on each Show, as the active camera may change.
            _activeCameraTransform = PlayerViewsManager.Instance.ActiveCamera.transform;
        }
        
        private void OnEnable()
        {
            // Runs on each activation; Show on an already active tooltip, with a hide still
            // pending, does not replay it.
            _audioSource.clip = _appearedAudioClip;
            _audioSource.Play();
        }

        private void Update()
        {
            if (ProgressObjective != null)
            {
                UpdateProgress(ProgressObjective.ProgressPercentage);
            }

            CheckForMinDistance();
            OffsetToActiveCameraPosition();
        }

        private void CheckForMinDistance()
        {
            if (_target == null)
                return;
            
            // Alpha is only ever set to 0 or 1, and only when it differs.
            if (_canvasGroup.alpha != 0 && Vector3.Distance(_target.position, _activeCameraTransform.position) <= _minimumShowDistance)
            {
                _canvasGroup.alpha = 0f;
            }
            else if (_canvasGroup.alpha != 1f && Vector3.Distance(_target.position, _activeCameraTransform.position) > _minimumShowDistance)
            {
                _canvasGroup.alpha = 1f;
            }
        }

        private void OffsetToActiveCameraPosition()
        {
            if (_target == null)
                return;
            
            _smoothFollow.Offset = _positionOffset;

            // The camera-to-tooltip distance, clamped to 0..1, scales the offset linearly; e.g.
            // 0.5 units away gives (0, 0.15, 0), and 1 unit or more gives the full (0, 0.3, 0).
            var distance = Vector3.Distance(_activeCameraTransform.position, transform.position);
            distance = Mathf.Clamp01(distance);
            
            var offset = Vector3.Lerp(Vector3.zero, _positionOffset, distance);
            _smoothFollow.Offset = offset;
        }

        public void UpdateProgress(float percentage)
        {
            _progressPercentage = percentage;
            FillProgressBar();

            // The _isCompleted guard keeps this from reaching OnCompleted again on later frames
            // while progress stays at or above 1.
            if (!_isCompleted && _progressPercentage >= 1)
            {
                OnCompleted();
            }
        }

        public void Show(Objective objective, Transform target, string objectiveText, Sprite icon)
        {
            _target = target;
            
            // Stopping a pending delayed hide lets a new objective reuse the tooltip without it
            // being switched off one second later.
            if(_hideCoroutine != null)
                StopCoroutine(_hideCoroutine);

            _isCompleted = false;
            _radialFillImage.fillAmount = 0;

            Objective = objective;
            // Set on every show, null for a non-progress objective, so an earlier progress objective
            // is never read after a cancelled hide.
            ProgressObjective = Objective as IProgressObjective;
            _activeCameraTransform = PlayerViewsManager.Instance.ActiveCamera.transform;

            if (target != null)
            {
                transform.position = target.position + _positionOffset;
                _smoothFollow.Target = target;
                _smoothFollow.Offset = _positionOffset;
            }
            
            // Without a target the tooltip stays where it was, and the distance checks in Update
            // are skipped.
            _smoothFollow.enabled = target != null;

            _objectiveText.text = objectiveText;

            if (icon != null)
            {
                _iconImage.enabled = true;
                _iconImage.sprite = icon;
            }
            else
            {
                _iconImage.enabled = false;
            }
            
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            _hideCoroutine = StartCoroutine(DelayedHide());
        }

        private IEnumerator DelayedHide()
        {
            // During this second the completed state set by OnCompleted stays visible.
            yield return new WaitForSeconds(1);
            ForceHide();
        }

        public void ForceHide()
        {
            Objective = null;
            ProgressObjective = null;
            // Resetting the position, follow target and text leaves nothing from the last
            // objective if the next Show has no target.
            transform.position = Vector3.zero;
            _smoothFollow.Target = null;
            _smoothFollow.Offset = Vector3.zero;
            _objectiveText.text = string.Empty;
            _iconImage.sprite = null;
            gameObject.SetActive(false);
        }

        public void OnCompleted()
        {
            if (_isCompleted)
                return;

            _isCompleted = true;
            _radialFillImage.fillAmount = 1;
            _audioSource.clip = _completedAudioClip;
            _audioSource.Play();
            // Following stops so the completed tooltip stays put while it waits to hide.
            _smoothFollow.enabled = false;
        }

        private void FillProgressBar()
        {
            _radialFillImage.fillAmount = _progressPercentage;
        }
    }
}
