/*
 * Shows a floating tooltip for one objective that follows a scene target, fills a radial bar as
 * progress is reported and plays a sound on appearing and on completion. Show binds the objective
 * and target and activates the object. Each frame, Update polls progress when the objective
 * implements IProgressObjective and scales the follow offset by camera distance. Hide waits one
 * second before ForceHide clears the bindings and deactivates the object, and Show cancels such a
 * pending hide.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using WelmeLin.Utils;
using WelmeLin.PlayerCamera;

namespace WelmeLin.Objectives
{
    public class ObjectivesTooltipTouchscreen : MonoBehaviour
    {
        [HideInInspector] public Objective Objective;

        [SerializeField] private Image _iconImage;
        [SerializeField] private Text _objectiveText;
        [SerializeField] private Image _radialFillImage;

        [SerializeField] private CanvasGroup _canvasGroup;
        [SerializeField] private SmoothFollowTouchscreen _smoothFollow;

        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private AudioClip _appearedAudioClip;
        [SerializeField] private AudioClip _completedAudioClip;

        [SerializeField] private Vector3 _minPositionOffset = new Vector3(0,100,0);
        [SerializeField] private Vector3 _maxPositionOffset = new Vector3(0, 200, 0);
        [SerializeField] private float _minResolution = 1136f;
        [SerializeField] private float _maxResolution = 1920f;
        
        private float _progressPercentage;
        private bool _isCompleted;
        private Vector3 _positionOffset;

        private IProgressObjective ProgressObjective;
        private Coroutine _hideCoroutine;

        private Transform _activeCameraTransform;

        Transform _target;
        public void Start()
        {
            _activeCameraTransform = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
        }

        private void Awake()
        {
            // Scale position offset according to screen resolution 
            float percentage = (Screen.width - _minResolution) / (_maxResolution - _minResolution);
            // Example: a 1528-pixel-wide screen gives (1528 − 1136) / (1920 − 1136) = 0.5; the
            // clamp holds widths of 1136 or less at 0 and 1920 or more at 1.
            percentage = Mathf.Clamp01(percentage);

            // With the default offsets, 0.5 gives (0,150,0), while 0 and 1 give (0,100,0) and
            // (0,200,0).
            _positionOffset = percentage * (_maxPositionOffset - _minPositionOffset) + _minPositionOffset;
        }

        private void OnEnable()
        {
            // OnEnable runs only when the object goes from inactive to active, so calling Show on
            // an already visible tooltip does not replay this clip.
            _audioSource.clip = _appearedAudioClip;
            _audioSource.Play();
        }
        private void Update()
        {
            if (ProgressObjective != null)
                UpdateProgress(ProgressObjective.ProgressPercentage);

            OffsetToActiveCameraPosition();
        }

        private void OffsetToActiveCameraPosition()
        {
            if (_target == null)
            {
                return;
            }

            _smoothFollow.Offset = _positionOffset;
            // Calculate distance from camera to current location
            float cameraDistanceToSelf = Vector3.Distance(_activeCameraTransform.position, transform.position);
            // Clamp
            cameraDistanceToSelf = Mathf.Clamp01(cameraDistanceToSelf);

            // Apply offset linearly based on distance to camera from current location
            Vector3 offset = Vector3.Lerp(Vector3.zero, _positionOffset, cameraDistanceToSelf);
            // Because of the clamp, any distance of one unit or more gives the full offset; at
            // 0.25 units a (0,150,0) offset becomes (0,37.5,0).
            _smoothFollow.Offset = offset;
        }
        public void UpdateProgress(float percentage)
        {
            _progressPercentage = percentage;
            FillProgressBar();

            // Update keeps calling this while progress stays at 1, and _isCompleted lets
            // OnCompleted run only the first time.
            if (!_isCompleted && _progressPercentage >= 1)
                OnCompleted();
        }

        public void Show(Objective objective, Transform target, string objectiveText, Sprite icon)
        {
            _target = target;
            // Stops a Hide issued within the last second so its delayed ForceHide cannot
            // deactivate this new showing.
            if (_hideCoroutine != null)
                StopCoroutine(_hideCoroutine);

            _isCompleted = false;
            _radialFillImage.fillAmount = 0f;

            Objective = objective;
            ProgressObjective = Objective as IProgressObjective;
            // Read again here because ActiveCamera depends on the current player view, which may
            // have changed since Start.
            _activeCameraTransform = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
            
            if (target != null)
            {
                // Placing the tooltip at the target right away keeps the smooth follow from
                // gliding in from its previous position.
                transform.position = target.position + _positionOffset;
                _smoothFollow.Target = target;
                _smoothFollow.Offset = _positionOffset;
            }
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
            yield return new WaitForSeconds(1f);
            ForceHide();
        }

        public void ForceHide()
        { 
    
            Objective = null;
            ProgressObjective = null;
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
            _radialFillImage.fillAmount = 1f;
            _audioSource.clip = _completedAudioClip;
            _audioSource.Play();

            _smoothFollow.enabled = false; // Don't need it anymore
        }

        private void FillProgressBar()
        {
            _radialFillImage.fillAmount = _progressPercentage;
        }
    }
}
