using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.Utils;


namespace WelmeLin.WelmeLin
{
    /// <summary>
    /// Drives the progress bar through the listed first aid stages, showing a completion panel for
    /// each stage as it is reached.
    /// </summary>
    public class DrsabcdManager : Singleton<DrsabcdManager>
    {
        [System.Serializable]
        public class FirstAidStage
        {
            public string Name;
            
            public string CompletedDescription;
        }

        [SerializeField]
        private List<FirstAidStage> _stages = new List<FirstAidStage>();

        [SerializeField]
        private GameObject _drsabcdCompletionPanel;

        [SerializeField]
        private Text _drsabcdStageText;

        [SerializeField]
        private Text _drsabcdDescriptionText;

        [SerializeField]
        private AudioSource _audioSource;
        
        [SerializeField]
        private AudioClip _completionSuccessAudio;
        
        [SerializeField]
        private RectTransform _rect;

        [SerializeField]
        private float _drsabcdCompletionShowDuration = 3f;

        private int _currentStageIndex;

        [SerializeField]
        private float _fillAnimDuration = 0.5f;

        private void Start()
        {
            UpdateFillImmediate();
        }

        private void Update()
        {
        }
     
        public void ProgressFirstAidStage()
        {
            // Once every stage has been reached, further calls do nothing.
            if (_currentStageIndex >= _stages.Count)
            {
                return;
            }
            
            // UpdateUI moves _currentStageIndex on, so a second call inside the fill delay passes the next stage.
            UpdateUI(_currentStageIndex + 1);
            
            if (_completionSuccessAudio != null && _audioSource != null)
            {
                _audioSource.clip = _completionSuccessAudio;
                _audioSource.Play();
            }
        }

        private void UpdateUI(int newStage)
        {
            // Fraction of stages done, from 0 to 1; reaching stage 3 of 7 gives 3/7, about 0.43.
            var newProgress = (float)newStage / _stages.Count;
            
            UpdateFill(newProgress, newStage);
            
            // Switching the panel off and on again restarts anything it plays when enabled.
            _drsabcdCompletionPanel.SetActive(false);
            
            // Reads the stage just completed, since the index still points at it.
            _drsabcdDescriptionText.text = _stages[_currentStageIndex].CompletedDescription;
            _drsabcdStageText.text = _stages[_currentStageIndex].Name.ToUpper();
            
            _drsabcdCompletionPanel.SetActive(true);

            _currentStageIndex = newStage;
            
            StartCoroutine(UpdatePoints());
        }

        private IEnumerator UpdatePoints()
        {
            var pointsDelay = _drsabcdCompletionShowDuration - 1f;

            yield return new WaitForSeconds(pointsDelay);

        }

        private void UpdateFillImmediate()
        {
            // With an empty stage list this divides by zero, giving NaN.
            var newProgress = (float)_currentStageIndex / _stages.Count;
            
            // We're using an anchor on the left and 0.5 top and bottom, so we change the anchor max's x (to the right), not the rect
            //  The max anchor is the right border, the min anchor is the left border
            
            _rect.anchorMax = new Vector2(newProgress, _rect.anchorMax.y);
        }

        private void UpdateFill(float newProgress, int newStage)
        {
            // Any tween still running is cancelled, so the bar moves from wherever it is now.
            iTween.Stop(gameObject);
            StopAllCoroutines();
            
            iTween.ValueTo(gameObject, new Hashtable
            {
                {"from", _rect.anchorMax.x},
                {"to", newProgress},
                {"time", _fillAnimDuration},
                {"onupdatetarget", gameObject},
                {"onupdate", "TweenFill"},
                {"easeType", iTween.EaseType.easeInOutSine},
                {"delay", _drsabcdCompletionShowDuration}
            });

            StartCoroutine(DelayedUpdateCurrent(newStage));
        }
        
        private IEnumerator DelayedUpdateCurrent(int newStage)
        {
            // UpdateUI has already moved the index to this stage; this sets it again after the fill duration.
            yield return new WaitForSeconds(_fillAnimDuration);
    
            _currentStageIndex = newStage;
        }

        /// <summary>
        /// Called by name from iTween's onupdate, so the method name must stay as it is.
        /// </summary>
        private void TweenFill(float value)
        {
            _rect.anchorMax = new Vector2(value, _rect.anchorMax.y);
        }
    }
}
