/*
 * Singleton hub for CPR on mobile touchscreens. It exposes the touchscreen analysers, counter,
 * hand snapper and UI, and launches each kind of touchscreen assessment. Each Start method records
 * the calling objective, shows the CPR canvas, creates and starts the assessment, and subscribes
 * FinishedCprAssessment, which hands the score back to the objective and hides the UI. Only one
 * objective may be underway at a time; a second start before completion throws. The camera methods
 * tween the guided camera to a preset view and reveal the matching button once the tween ends.
 */
using System.Collections;
using DG.Tweening;
using WelmeLin.PlayerCamera;
using WelmeLin.Platforms;
using WelmeLin.Tweening;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenManager : Singleton<CprTouchscreenManager>

    {
        public CprTouchscreenCompressionInputStream CprCompressionInputStream { get; private set; }
        public CprTouchscreenCompressionCounter CprCompressionCounter { get; private set; }
        public CprHandSnapper CprHandSnapper { get; private set; }
        public CprDurationController CprDurationController => _cprDurationController;
        public CprTouchscreenCompressionDepthAnalyser CprDepthAnalyser => _cprDepthAnalyser;

        public CprTouchscreenCompressionSpeedAnalyser CprSpeedAnalyser => _cprSpeedAnalyser;

        public CprTouchscreenBreathAnalyser CprBreathAnalyser => _cprBreathAnalyser; 

        public CprScoreUI CprScoreUI => _cprScoreUI;

        public GameObject CprTimerCounterUI => _cprTimerCounterUI;

        public int CompressionsPerSet => _compressionsPerSet;

        public int BreathsPerSet => _breathsPerSet;

        [SerializeField]
        private GameObject _cprTouchscreenCanvas;

        [SerializeField]
        private CprDurationController _cprDurationController;

        [SerializeField]
        private CprTouchscreenCompressionDepthAnalyser _cprDepthAnalyser;

        [SerializeField]
        private CprTouchscreenCompressionSpeedAnalyser _cprSpeedAnalyser;

        [SerializeField]
        private CprTouchscreenBreathAnalyser _cprBreathAnalyser;

        [SerializeField]
        private CprScoreUI _cprScoreUI;

        [SerializeField]
        private GameObject _cprTimerCounterUI;

        [SerializeField]
        private GameObject _cameraViewCompressions;

        [SerializeField]
        private GameObject _cameraViewBreathing;

        [SerializeField]
        private GameObject _cprCompressionButton;

        [SerializeField]
        private GameObject _cprBreathingButton;

        public GameObject CprCompressionButton => _cprCompressionButton;

        public GameObject CprBreathingButton => _cprBreathingButton;

        [SerializeField]
        private int _compressionsPerSet = 30;

        [SerializeField]
        private int _breathsPerSet = 2;

        public float PassScore = 50;

        private void Awake()
        {
            // These three come from components on this same GameObject, so they must be attached
            // alongside this manager.
            CprCompressionInputStream = GetComponent<CprTouchscreenCompressionInputStream>();
            CprCompressionCounter = GetComponent<CprTouchscreenCompressionCounter>();
            CprHandSnapper = GetComponent<CprHandSnapper>();

            // We don't want the touch screen manager if we're not in the right platform
            if (!PlatformManager.IsMobile)
            {
                // On other platforms the whole GameObject, including the components fetched above,
                // is switched off.
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The objective that started the running assessment; null means none is underway, and
        /// SetCallbackObjective and CompleteCallbackObjective enforce that.
        /// </summary>
        private CprObjective _callbackObjective;

        private CprCompressionDepthVisualiser _cprDepthVisualiser;
        
        public void StartCprDepthVisualiser()
        {
            // A new visualiser component is added on each call and stored so that
            // StopCprDepthVisualiser can remove it.
            _cprDepthVisualiser = gameObject.AddComponent<CprCompressionDepthVisualiser>();
            _cprDepthVisualiser.StartVisualiser();
        }

        public void StopCprDepthVisualiser()
        {
            // Does nothing when no visualiser was started or it was already stopped.
            if (_cprDepthVisualiser == null) return;
            
            _cprDepthVisualiser.StopVisualiser();
            Destroy(gameObject.GetComponent<CprCompressionDepthVisualiser>());
            _cprDepthVisualiser = null;
        }

        public void StartCprSpeedAssessment(CprObjective callbackObjective, int compressionsRequired)
        {
            StartCprAssessment(callbackObjective);

            CprTouchscreenCompressionSpeedAssessment speedAssessment = new CprTouchscreenCompressionSpeedAssessment(compressionsRequired);
            speedAssessment.StartAssessment();
            speedAssessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprBreathsAssessment(CprObjective callbackObjective, int breathsRequired)
        {
            StartCprAssessment(callbackObjective, false);

            CprTouchscreenBreathsAssessment breathsAssessment = new CprTouchscreenBreathsAssessment(breathsRequired);
            breathsAssessment.StartAssessment();
            breathsAssessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprFullCyclesAssessment(CprObjective callbackObjective, int fullCyclesRequired)
        {
            StartCprAssessment(callbackObjective);

            CprTouchscreenFullCyclesAssessment fullCyclesAssessment =
                new CprTouchscreenFullCyclesAssessment(fullCyclesRequired);
            fullCyclesAssessment.StartAssessment();
            fullCyclesAssessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprTimedAssessment(CprObjective callbackObjective, int secondsDuration)
        {
            StartCprAssessment(callbackObjective);

            CprTouchscreenTimedAssessment timedAssessment =
                new CprTouchscreenTimedAssessment(secondsDuration);
            timedAssessment.StartAssessment();
            timedAssessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        private void StartCprAssessment(CprObjective callbackObjective, bool showCprTimerCounter = true)
        {
            // Shown for every assessment except the breath-only one, which passes false.
            _cprTimerCounterUI.SetActive(showCprTimerCounter);
            SetCallbackObjective(callbackObjective);
            _cprTouchscreenCanvas.SetActive(true);
        }

        private void FinishedCprAssessment(CprScore cprScore)
        {
            // Runs first and clears the stored objective, so that a new assessment can then start.
            CompleteCallbackObjective(cprScore);
            _cprTouchscreenCanvas.SetActive(false);
            _cprTimerCounterUI.SetActive(false);
        }

        private void SetCallbackObjective(CprObjective callbackObjective)
        {
            if (_callbackObjective != null)
            {
                // Reached when a second assessment starts before the first reports back; this
                // happens before the canvas is shown or a new assessment is created.
                throw new System.Exception("CPR objective is still underway");
            }

            _callbackObjective = callbackObjective;
        }

        private void CompleteCallbackObjective(CprScore score)
        {
            if (_callbackObjective == null)
            {
                // Reached if a finish arrives with no objective recorded, for example a second
                // finish for the same objective.
                throw new System.Exception("CPR objective does not exist");
            }
            
            _callbackObjective.OnFinishedCpr(score);
            // Clearing it lets the next Start call pass SetCallbackObjective.
            _callbackObjective = null;
        }

        public void MoveCameraToCompressionsView()
        {
            // Position and rotation both tween over 2 seconds, with no delay and sine easing, so
            // they arrive together.
            TweenManager.Instance.MoveTo(PlayerViewsManager.Instance.GuidedCamera.gameObject,
                _cameraViewCompressions.transform.position, 2, 0, Ease.InOutSine);
            TweenManager.Instance.RotateTo(PlayerViewsManager.Instance.GuidedCamera.gameObject,
                _cameraViewCompressions.transform.eulerAngles, 2, 0, Ease.InOutSine);
            // The 2 second delay matches the tween length, so the compression button appears once
            // the camera has settled.
            StartCoroutine(DelayedEnableButton(2f, _cprCompressionButton));
        }

        public void MoveCameraToBreathingView()
        {
            TweenManager.Instance.MoveTo(PlayerViewsManager.Instance.GuidedCamera.gameObject,
                _cameraViewBreathing.transform.position, 2, 0, Ease.InOutSine);
            TweenManager.Instance.RotateTo(PlayerViewsManager.Instance.GuidedCamera.gameObject,
                _cameraViewBreathing.transform.eulerAngles, 2, 0, Ease.InOutSine);
            // Uses the same timing as the compressions view to reveal the breathing button.
            StartCoroutine(DelayedEnableButton(2f, _cprBreathingButton));
        }

        IEnumerator DelayedEnableButton(float delay, GameObject button)
        {
            yield return new WaitForSeconds(delay);
            // Only activates the button; nothing here hides it again.
            button.SetActive(true);
        }
    }
}
