/*
 * Counts chest compressions live against a target and raises an event once the target is met.
 * StartCounting resets the count and schedules AnalyseStream every _checkFrequency seconds. Each
 * run passes the whole recorded stream through the manager's datastream analyser and counts the
 * maxima peaks. When that count changes, the text is refreshed and the target is checked. Reaching
 * the target cancels the repeat and fires OnRequiredCompressionsReached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprCompressionCounter : MonoBehaviour
    {
        [SerializeField]
        private float _checkFrequency = 0.3f;

        [SerializeField]
        private Text _compressionCounterText;

        private int _requiredCompressions;
        private int _currentCompressions;

        public CprCompressionInputStream BraydenInputStream => CprManager.Instance.CprCompressionInputStream;

        public CprDatastreamAnalyser DatastreamAnalyser => CprManager.Instance.CprDatastreamAnalyser;

        public void StartCounting(int requiredCompressions)
        {
            _compressionCounterText.text = "START COMPRESSIONS";
            _requiredCompressions = requiredCompressions;
            _currentCompressions = 0;

            // The first run happens at once (delay 0). The method name string must match the one
            // CancelInvoke uses in Finished.
            InvokeRepeating("AnalyseStream", 0, _checkFrequency);
        }

        private void AnalyseStream()
        {
            List<Peak> currentCenterPeaks = DatastreamAnalyser.ProcessDatastream(BraydenInputStream.CprDatastream);
            // The count is recomputed from the full stream on every run rather than incremented,
            // so the early return only skips the UI update when nothing changed.
            int newCompressions = currentCenterPeaks.Count(peak => peak.IsMaxima);

            if (newCompressions == _currentCompressions) return;

            _currentCompressions = newCompressions;
            OnCompressionsChanged();
        }

        public void OnCompressionsChanged()
        {
            UpdateCompressionText(_currentCompressions, _requiredCompressions);
            CheckCompressions();
        }

        public event Action OnRequiredCompressionsReached;

        public void UpdateCompressionText(int currentCompressions, int requiredCompressions)
        {
            _compressionCounterText.text = $"{currentCompressions}/{requiredCompressions} compressions";
        }

        private void CheckCompressions()
        {
            // This check runs only after the count changes. A target of 0 is therefore met at the
            // first detected compression, not at start.
            if (_currentCompressions >= _requiredCompressions) Finished();
        }

        private void Finished()
        {
            CancelInvoke("AnalyseStream");
            OnRequiredCompressionsReached?.Invoke();
        }
    }
}
