/*
 * Runs the rescue-breath phase. While monitoring, holding the breathing button fills a progress
 * bar over _breathFillSeconds, plays the breath audio and moves the chest blend shape; a full bar
 * counts as one breath. Releasing the button resets the bar, so each breath needs its own press
 * and release. StartBreaths arms the count and shows the UI, and StopBreaths raises
 * OnBreathsFinished and hides the button. A 0.8 s coroutine then hides the bar and calls Reset.
 */
using System;
using System.Collections;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenBreathAnalyser : MonoBehaviour
    {
        private bool _isMonitoring;
        private int _requiredBreaths;
        private int _breathsCount;

        /// <summary>
        /// Set when a breath completes while the button is still held; it blocks further filling
        /// until the button is released.
        /// </summary>
        private bool _waitingForHeadRemoved;

        [SerializeField] private Material _activeMaterial;
        [SerializeField] private Material _inactiveMaterial;

        [SerializeField] private GameObject _breathProgressBar;
        [SerializeField] private Image _breathProgressBarFill;
        [SerializeField] private Text _breathCountText;
        [SerializeField] private Text _startBreathsText;
        [SerializeField] private float _breathFillSeconds = 1.5f;

        private float _currentBreathFill;

        [SerializeField] private AudioSource _audio;

        [SerializeField] private SkinnedMeshRenderer _chestBreathMeshRenderer;

        private CprHandSnapper _cprBreathingHandSnapper;
        public SkinnedMeshRenderer ChestBreathMeshRenderer
        {
            get => _chestBreathMeshRenderer;
            set => _chestBreathMeshRenderer = value;
        }

        public bool BreathingInvertDirection = true;

        /// <summary>
        /// True while the button is up. The press that flips it to false is what starts the audio,
        /// so the sound starts once per breath rather than on every frame.
        /// </summary>
        private bool _headIsRemoved = true;

        public event Action OnBreathsFinished;

        private void Start()
        {
            // The hand snapper must be fetched before Reset runs, because Reset calls it.
            _cprBreathingHandSnapper = GetComponent<CprHandSnapper>();
        
            Reset();
        }

        private void Update()
        {
            if (!_isMonitoring)
            {
                return;
            }

            if (CprTouchscreenManager.Instance.CprBreathingButton.GetComponent<TouchscreenButton>().IsPressed)
            {
                if (_waitingForHeadRemoved)
                {
                    return;
                }
                
                if (_headIsRemoved)
                {
                    _audio.Play();
                    _headIsRemoved = false;
                }

                // Example: with the default 1.5 s and a 0.02 s frame, the fill grows by about
                // 0.0133 per frame and reaches 1.0 after roughly 75 held frames.
                _currentBreathFill += Time.deltaTime / _breathFillSeconds;
                _breathProgressBarFill.fillAmount = _currentBreathFill;
                AnimatePatient(_currentBreathFill);

                // The fill is not clamped, so it can go slightly past 1.0 on the frame the breath
                // completes.
                if (_currentBreathFill >= 1.0f)
                {
                    FinishedBreath();
                }
            }
            else
            {
                // A release with the head already away does nothing, so only the first released
                // frame runs RemovedHead.
                if (_headIsRemoved)
                {
                    return;
                }
                RemovedHead();
            }
        }

        /// <summary>
        /// Animates the patient's chest using blend shapes
        /// </summary>
        /// <param name="breathPercentage"></param>
        private void AnimatePatient(float breathPercentage)
        {
            if (BreathingInvertDirection)
            {
                // With the direction inverted, a fill of 0.25 gives weight 75, so the shape goes
                // from 100 down to 0 as the breath fills.
                _chestBreathMeshRenderer.SetBlendShapeWeight(1, (1.0f - breathPercentage) * 100);
            }
            else
            {
                _chestBreathMeshRenderer.SetBlendShapeWeight(1, breathPercentage * 100);
            }
        
        }

        private void FinishedBreath()
        {
            _breathProgressBarFill.color = Color.green;
        
            _breathsCount++;
            _breathCountText.text = _breathsCount + "/" + _requiredBreaths + " breaths completed";
            _startBreathsText.gameObject.SetActive(false);

            // When this is reached from Update, the press has just cleared _headIsRemoved, so the
            // prompt replaces the tally and filling stops until the release runs RemovedHead.
            if (!_headIsRemoved)
            {
                _breathCountText.text = "Move your head away";
                _waitingForHeadRemoved = true;
            }
            
            // This is checked after the prompt is set, so on the last breath StopBreaths
            // overwrites the prompt with the final tally.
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
            
            // Restores the bar colour that FinishedBreath turned green.
            _breathProgressBarFill.color = new Color(55.0f / 255.0f, 1.0f, 1.0f);
            _currentBreathFill = 0.0f;
            _breathProgressBarFill.fillAmount = 0.0f;
        
            _breathCountText.text = _breathsCount + "/" + _requiredBreaths + " breaths completed";
        }

        public void StartBreaths(int requiredBreaths)
        {
            _breathProgressBar.SetActive(true);

            _waitingForHeadRemoved = false;
            _headIsRemoved = true;
            
            _requiredBreaths = requiredBreaths;
            _breathsCount = 0;
            _currentBreathFill = 0.0f;
            _breathProgressBarFill.fillAmount = 0.0f;
        
            _breathCountText.text = "0/" + _requiredBreaths + " breaths completed";
            _startBreathsText.gameObject.SetActive(true);

            // Monitoring is switched on last, after the counts and UI are ready for the first
            // Update.
            _isMonitoring = true;
            
            _cprBreathingHandSnapper.ToggleInterlockedHands(true);
        }

        public void StopBreaths()
        {
            _isMonitoring = false;
            // The button is still held after the last breath, so the tally replaces the prompt here.
            _breathCountText.text = _breathsCount + "/" + _requiredBreaths + " breaths completed";
            
            OnBreathsFinished?.Invoke();
            
            // The button is hidden at once, while the bar stays visible until DelayedStopBreaths
            // runs.
            CprTouchscreenManager.Instance.CprBreathingButton.gameObject.SetActive(false);

            StartCoroutine(DelayedStopBreaths());
        }

        /// <summary>
        /// If the player gets everything perfect, this makes it so they still see the 5/5 for a bit before removing it
        /// </summary>
        /// <returns></returns>
        private IEnumerator DelayedStopBreaths()
        {
            yield return new WaitForSeconds(0.8f);
            _breathProgressBar.SetActive(false);
            
            Reset();
        }
    
        /// <summary>
        /// Leaves the fill and the UI text alone; StartBreaths resets those.
        /// </summary>
        private void Reset()
        {
            _breathsCount = 0;
            _isMonitoring = false;

            _cprBreathingHandSnapper.ToggleInterlockedHands(false);
        }
    }
}
