/*
 * Central singleton for the CPR feature. In Awake it collects the CPR components on its own
 * GameObject, and it exposes them and the serialized analysers and UI through CprManager.Instance.
 * It runs one assessment at a time. Each Start...Assessment method shows or hides the gauge,
 * stores the calling objective (throwing if one is already stored), creates the matching
 * assessment and subscribes to its OnFinishedAssessment. When that event fires, the objective gets
 * the score and is cleared, and the gauge is hidden. Outside VR the object is deactivated in
 * Awake.
 */
using System;
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.Platforms;

namespace WelmeLin.FirstAid
{
    public class CprManager : Singleton<CprManager>
    {
        [SerializeField]
        private CprDurationController _cprDurationController;

        [SerializeField]
        private CprCompressionDepthAnalyser _cprDepthAnalyser;

        [SerializeField]
        private CprCompressionSpeedAnalyser _cprSpeedAnalyser;

        [SerializeField]
        private CprBreathAnalyser _cprBreathAnalyser;

        [SerializeField]
        private CprScoreUI _cprScoreUI;

        [SerializeField]
        private GameObject _cprGaugeUI;

        [SerializeField]
        private int _compressionsPerSet = 30;

        [SerializeField]
        private int _breathsPerSet = 2;

        public float PassScore = 50f;

        private CprObjective _callbackObjective;

        public int CompressionsPerSet => _compressionsPerSet;

        public int BreathsPerSet => _breathsPerSet;

        /// <summary>
        /// These four are filled in Awake with GetComponent, so the components must sit on this
        /// same GameObject. Any that are absent stay null.
        /// </summary>
        public CprCompressionInputStream CprCompressionInputStream { get; private set; }

        public CprDatastreamAnalyser CprDatastreamAnalyser { get; private set; }

        public CprCompressionCounter CprCompressionCounter { get; private set; }

        public CprHandSnapper CprHandSnapper { get; private set; }

        public CprDurationController CprDurationController => _cprDurationController;

        public CprCompressionDepthAnalyser CprDepthAnalyser => _cprDepthAnalyser;

        public CprCompressionSpeedAnalyser CprSpeedAnalyser => _cprSpeedAnalyser;

        public CprBreathAnalyser CprBreathAnalyser => _cprBreathAnalyser;

        public CprScoreUI CprScoreUI => _cprScoreUI;

        public GameObject CprGaugeUI => _cprGaugeUI;

        private CprCompressionDepthVisualiser _cprDepthVisualiser;

        private void Awake()
        {
            CprCompressionInputStream = GetComponent<CprCompressionInputStream>();
            CprDatastreamAnalyser = GetComponent<CprDatastreamAnalyser>();
            CprCompressionCounter = GetComponent<CprCompressionCounter>();
            CprHandSnapper = GetComponent<CprHandSnapper>();

            // Deactivation comes after the lookups. It also stops every component on this
            // GameObject from updating.
            if (!PlatformManager.IsVr)
            {
                gameObject.SetActive(false);
            }
        }

        public void StartCprDepthVisualiser()
        {
            _cprDepthVisualiser = gameObject.AddComponent<CprCompressionDepthVisualiser>();
            _cprDepthVisualiser.StartVisualiser();
        }

        public void StopCprDepthVisualiser()
        {
            // This makes a stop call without a matching start harmless.
            if (_cprDepthVisualiser == null)
                return;

            _cprDepthVisualiser.StopVisualiser();
            Destroy(gameObject.GetComponent<CprCompressionDepthVisualiser>());
            _cprDepthVisualiser = null;
        }

        public void StartCprDepthAssessment(CprObjective callbackObjective, int compressionsRequired)
        {
            // The objective is stored before the assessment is created, so a second start while
            // one is underway throws before anything else happens.
            StartCprAssessment(callbackObjective);
            var cprAssessment = new CprCompressionDepthAssessment(compressionsRequired);
            cprAssessment.StartAssessment();
            // The handler is attached only after StartAssessment returns. A finish raised during
            // that call would not reach FinishedCprAssessment.
            cprAssessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprSpeedAssessment(CprObjective callbackObjective, int compressionsRequired)
        {
            StartCprAssessment(callbackObjective);
            var cprAssessment = new CprCompressionSpeedAssessment(compressionsRequired);
            cprAssessment.StartAssessment();
            cprAssessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprBreathsAssessment(CprObjective callbackObjective, int breathsRequired)
        {
            // The breaths assessment is the only one that hides the gauge.
            StartCprAssessment(callbackObjective, false);
            var assessment = new CprBreathsAssessment(breathsRequired);
            assessment.StartAssessment();
            assessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprFullCyclesAssessment(CprObjective callbackObjective, int fullCyclesRequired)
        {
            StartCprAssessment(callbackObjective);
            var assessment = new CprFullCyclesAssessment(fullCyclesRequired);
            assessment.StartAssessment();
            assessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        public void StartCprTimedAssessment(CprObjective callbackObjective, int secondsDuration)
        {
            StartCprAssessment(callbackObjective);
            var assessment = new CprTimedAssessment(secondsDuration);
            assessment.StartAssessment();
            assessment.OnFinishedAssessment += FinishedCprAssessment;
        }

        private void StartCprAssessment(CprObjective callbackObjective, bool showCprGauge = true)
        {
            _cprGaugeUI.SetActive(showCprGauge);
            SetCallbackObjective(callbackObjective);
        }

        private void FinishedCprAssessment(CprScore cprScore)
        {
            CompleteCallbackObjective(cprScore);
            _cprGaugeUI.SetActive(false);
        }

        private void SetCallbackObjective(CprObjective callbackObjective)
        {
            // Only CompleteCallbackObjective clears this field, so it is what allows the next
            // assessment.
            if (_callbackObjective != null)
                throw new Exception("CPR objective is still underway");

            _callbackObjective = callbackObjective;
        }

        private void CompleteCallbackObjective(CprScore score)
        {
            if (_callbackObjective == null)
                throw new Exception("CPR objective does not exist");

            _callbackObjective.OnFinishedCpr(score);
            // The field is cleared only after OnFinishedCpr returns. Starting another assessment
            // from inside that callback would therefore throw.
            _callbackObjective = null;
        }

    }
}
