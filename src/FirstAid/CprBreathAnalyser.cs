/*
 * Counts rescue breaths by how close the active camera is to the patient's mouth: while it stays
 * within the threshold a fill grows over time, and each full fill counts as one breath.
 * StartBreaths shows the mouth target and progress bar and turns on monitoring. Update then calls
 * FinishedBreath and RemovedHead each frame. Once the required count is met, StopBreaths raises
 * OnBreathsFinished and, after a short delay, hides the UI and resets. The flags _headIsRemoved
 * and _waitingForHeadRemoved make the player pull back between breaths.
 */
using System;
using System.Collections;
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprBreathAnalyser : MonoBehaviour
    {
        [SerializeField]
        private Transform _patientMouth;

        [SerializeField]
        private float _mouthProximityThreshold;

        [SerializeField]
        private Transform _patientChest;

        private CprHandSnapper _cprBreathingHandSnapper;
        
        private bool _isMonitoring;

        private Transform _activeCamera;

        private int _requiredBreaths;

        private int _breathsCount;

        private bool _waitingForHeadRemoved;

        /// <summary>
        /// True while the camera is away from the mouth; it starts true so that the first approach
        /// plays the breath sound.
        /// </summary>
        private bool _headIsRemoved = true;
        
        [SerializeField]
        private Material _activeMaterial;

        [SerializeField]
        private Material _inactiveMaterial;

        [SerializeField] 
        private GameObject _breathProgressBar;

        [SerializeField]
        private Image _breathProgressBarFill;

        [SerializeField]
        private Text _breathCountText;

        [SerializeField]
        private Text _startBreathsText;
        
        /// <summary>
        /// Breath progress from 0 to 1; it goes back to 0 whenever the camera leaves the mouth.
        /// </summary>
        private float _currentBreathFill = 0;

        [SerializeField]
        private float _breathFillSeconds = 1.5f;
        
        [SerializeField]
        [Range(-1, 1)]
        private float _chestLookDotThreshold;

        public bool BreathingInvertDirection = true;

        [SerializeField]
        private AudioSource _audio;

        [SerializeField] private SkinnedMeshRenderer _chestBreathMeshRenderer;

        public SkinnedMeshRenderer ChestBreathMeshRenderer
        {
            get => _chestBreathMeshRenderer;
            set => _chestBreathMeshRenderer = value;
        }

        private void Start()
        {
            _cprBreathingHandSnapper = GetComponent<CprHandSnapper>();
            // The camera is cached only here, so a later change of active camera is not followed
            // by the distance check.
            _activeCamera = PlayerViewsManager.Instance.ActiveCamera.transform;
            Reset();
        }

        private void Update()
        {
            if (!_isMonitoring) return;

            float mouthDist = Vector3.Distance(_patientMouth.position, _activeCamera.position);

            if (mouthDist <= _mouthProximityThreshold)
            {
                // After a counted breath the fill stays frozen until the camera moves away and
                // RemovedHead clears this flag.
                if (_waitingForHeadRemoved) return;
                
                if (_headIsRemoved)
                {
                    _audio.Play();
                    _headIsRemoved = false;
                }

                // The fill reaches 1 after _breathFillSeconds of continuous closeness: with 1.5 s
                // at 60 fps each frame adds about 0.011, about 90 frames in all.
                _currentBreathFill += Time.deltaTime / _breathFillSeconds;
                _breathProgressBarFill.fillAmount = _currentBreathFill;

                AnimatePatient(_currentBreathFill);
                
                if (_currentBreathFill >= 1)
                {
                    FinishedBreath();
                }
            }
            else
            {
                // Leaving before the fill is full discards that partial breath, since RemovedHead
                // sets the fill back to 0.
                if (_headIsRemoved) return;
                
                RemovedHead();
            }
        }

        private void AnimatePatient(float breathPercentage)
        {
            if (BreathingInvertDirection)
            {
                // Blend shape 1 takes a weight from 0 to 100; a fill of 0.25 gives 75 when
                // inverted and 25 otherwise.
                _chestBreathMeshRenderer.SetBlendShapeWeight(1, (1-breathPercentage)*100);
                    
            }
            else
            {
                _chestBreathMeshRenderer.SetBlendShapeWeight(1, (breathPercentage)*100);
            }
        }
        
        private void FinishedBreath()
        {
            _patientMouth.GetComponent<Renderer>().material = _activeMaterial;
            _breathProgressBarFill.color = Color.green;
            _breathsCount++;

            _breathCountText.text = _breathsCount + "/" + _requiredBreaths + " breaths completed";
            
            _startBreathsText.gameObject.SetActive(false);

            // FinishedBreath is only reached while the camera is near, so this branch runs and the
            // count text is replaced by the instruction until RemovedHead restores it.
            if (!_headIsRemoved)
            {
                _breathCountText.text = "Move your head away";
                
                _waitingForHeadRemoved = true;
            }

            if (_breathsCount >= _requiredBreaths)
            {
                StopBreaths();
            }
        }

        private void RemovedHead()
        {
            _audio.Stop();
            
            _waitingForHeadRemoved = false;
            
            _headIsRemoved = true;

            _patientMouth.GetComponent<Renderer>().material = _inactiveMaterial;
            _breathProgressBarFill.color = new Color(55F/255F, 1, 1, 1);

            _currentBreathFill = 0;
            _breathProgressBarFill.fillAmount = 0;

            _breathCountText.text = _breathsCount + "/" + _requiredBreaths + " breaths completed";
        }

        public void StartBreaths(int requiredBreaths)
        {
            _breathProgressBar.SetActive(true);
            _patientMouth.gameObject.SetActive(true);
            _patientMouth.GetComponent<Renderer>().material = _inactiveMaterial;

            _requiredBreaths = requiredBreaths;

            _breathsCount = 0;
            _currentBreathFill = 0;
            _breathProgressBarFill.fillAmount = 0;

            _breathCountText.text = "0/" + _requiredBreaths + " breaths completed";

            _startBreathsText.gameObject.SetActive(true);
            
            _isMonitoring = true;
            
            _cprBreathingHandSnapper.StartCpr();
        }

        public event Action OnBreathsFinished;
        public void StopBreaths()
        {
            // Monitoring stops at once, so Update cannot start another breath or call RemovedHead
            // during the delay.
            _isMonitoring = false;
            
            OnBreathsFinished?.Invoke();

            StartCoroutine(DelayedStopBreaths());
        }

        IEnumerator DelayedStopBreaths()
        {
            // The 0.8 s pause leaves the full green bar visible before it is hidden.
            yield return new WaitForSeconds(0.8f);
            
            _breathProgressBar.SetActive(false);

            // The head is usually still at the mouth after the last breath: its removal is done here.
            RemovedHead();
            
            Reset();
        }

        /// <summary>
        /// Also runs from Start, so the mouth target stays hidden and the hand snapper stays
        /// stopped until StartBreaths.
        /// </summary>
        private void Reset()
        {
            _breathsCount = 0;

            _isMonitoring = false;
            
            _patientMouth.gameObject.SetActive(false);
            _patientMouth.GetComponent<Renderer>().material = _inactiveMaterial;
            _cprBreathingHandSnapper.StopCpr();
        }
    }
}
