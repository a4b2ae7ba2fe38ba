/*
 * Shows the result of a CPR assessment in one of three layouts: overall with depth and speed,
 * depth only, or speed only. Each Show method activates the panel and enables just the labels and
 * values its layout needs. It then compares a score against the PassScore of the platform's CPR
 * manager to pick the message and its green or red colour, and writes whole-number percentages.
 * Disabling the panel clears the texts it filled.
 */
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprScoreUI : MonoBehaviour
    {
        [SerializeField] private Text _successText;

        [SerializeField] private string _defaultSuccessString;
        [SerializeField] private string _defaultFailString;

        [SerializeField] private Text _overallLabelText;

        [SerializeField] private Text _depthLabelText;
        [SerializeField] private Text _speedLabelText;

        [SerializeField] private Text _overallScoreText;
        [SerializeField] private Text _depthScoreText;
        [SerializeField] private Text _speedScoreText;

        /// <summary>
        /// Clears results so a reopened panel shows no stale score; labels and enabled flags are
        /// left for the next Show call to set.
        /// </summary>
        private void OnDisable()
        {
            _successText.text = string.Empty;

            _overallScoreText.text = string.Empty;
            _depthScoreText.text = string.Empty;
            _speedScoreText.text = string.Empty;
        }

        public void ShowOverallScore(float overallScore, float depthScore, float speedScore)
        {
            // Uses the inspector's default messages.
            ShowOverallScore(overallScore, depthScore, speedScore, _defaultSuccessString, _defaultFailString);
        }

        public void ShowOverallScore(float overallScore, float depthScore, float speedScore, string successString,
            string failString)
        {
            // Activated first on any platform; if neither the VR nor the mobile branch runs,
            // nothing else changes.
            gameObject.SetActive(true);

            if (PlatformManager.IsVr)
            {
                _overallLabelText.enabled = true;
                _depthLabelText.enabled = true;
                _speedLabelText.enabled = true;

                _overallScoreText.enabled = true;
                _depthScoreText.enabled = true;
                _speedScoreText.enabled = true;

                float passScore = PlatformManager.IsVr
                    ? Singleton<CprManager>.Instance.PassScore
                    : Singleton<CprTouchscreenManager>.Instance.PassScore;

                // Compares the unrounded score: 79.6 against a pass score of 80 fails even though
                // it displays as 80%.
                bool isSuccess = overallScore >= passScore;
                _successText.text = isSuccess
                    ? successString
                    : failString;

                _successText.color = isSuccess ? Color.green : Color.red;

                // Mathf.RoundToInt rounds halves to the even integer, so 72.5 shows as 72% and
                // 73.5 as 74%.
                _overallScoreText.text = Mathf.RoundToInt(overallScore) + "%";
                _depthScoreText.text = Mathf.RoundToInt(depthScore) + "%";
                _speedScoreText.text = Mathf.RoundToInt(speedScore) + "%";
            }
            else if (PlatformManager.IsMobile)
            {
                _overallLabelText.enabled = true;
                _depthLabelText.enabled = false;
                _speedLabelText.enabled = false;

                _overallScoreText.enabled = true;
                _depthScoreText.enabled = false;
                _speedScoreText.enabled = false;

                float passScore = PlatformManager.IsVr
                    ? Singleton<CprManager>.Instance.PassScore
                    : Singleton<CprTouchscreenManager>.Instance.PassScore;

                bool isSuccess = speedScore >= passScore;
                _successText.text = isSuccess
                    ? successString
                    : failString;

                _successText.color = isSuccess ? Color.green : Color.red;

                _overallScoreText.text = Mathf.RoundToInt(speedScore) + "%";
            }
        }

        /// <summary>
        /// Takes its messages from the caller; the depth objective passes its own wording.
        /// </summary>
        public void ShowDepthScore(float depthScore, string successString, string failString)
        {
            gameObject.SetActive(true);

            _overallLabelText.enabled = false;
            _depthLabelText.enabled = true;
            _speedLabelText.enabled = false;

            _overallScoreText.enabled = false;
            _depthScoreText.enabled = true;
            _speedScoreText.enabled = false;

            // Same threshold as the other layouts, so one PassScore governs overall, depth and
            // speed alike.
            float passScore = PlatformManager.IsVr
                ? Singleton<CprManager>.Instance.PassScore
                : Singleton<CprTouchscreenManager>.Instance.PassScore;

            bool isSuccess = depthScore >= passScore;
            _successText.text = isSuccess
                ? successString
                : failString;

            _successText.color = isSuccess ? Color.green : Color.red;

            _depthScoreText.text = Mathf.RoundToInt(depthScore) + "%";
        }

        public void ShowSpeedScore(float speedScore)
        {
            // Default messages, as in the three-value overload.
            ShowSpeedScore(speedScore, _defaultSuccessString, _defaultFailString);
        }

        public void ShowSpeedScore(float speedScore, string successString, string failString)
        {
            // No platform check here: the speed-only layout is the same everywhere.
            gameObject.SetActive(true);

            _overallLabelText.enabled = false;
            _depthLabelText.enabled = false;
            _speedLabelText.enabled = true;

            _overallScoreText.enabled = false;
            _depthScoreText.enabled = false;
            _speedScoreText.enabled = true;

            float passScore = PlatformManager.IsVr
                ? Singleton<CprManager>.Instance.PassScore
                : Singleton<CprTouchscreenManager>.Instance.PassScore;

            // A score equal to the pass score counts as a pass.
            bool isSuccess = speedScore >= passScore;
            _successText.text = isSuccess
                ? successString
                : failString;

            _successText.color = isSuccess ? Color.green : Color.red;

            _speedScoreText.text = Mathf.RoundToInt(speedScore) + "%";
        }
    }
}
