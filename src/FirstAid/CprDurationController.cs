/*
 * Runs a timed CPR session. StartCpr raises OnCprStart, records the end time, shows the countdown
 * text and starts a coroutine that calls StopCpr when the duration elapses. While the session is
 * active, Update redraws the remaining time each frame. StopCpr ends the session and raises
 * OnCprFinish, whether it is called early or by the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace WelmeLin.FirstAid
{
    public class CprDurationController : MonoBehaviour
    {
        [SerializeField]
        private Text _timerText;

        private DateTime _startTime;

        private DateTime _endTime;

        public bool CprIsActive { get; set; }

        public event Action OnCprStart;
        public event Action OnCprFinish;

        public void StartCpr(float secondsDuration)
        {
            CprIsActive = true;
            OnCprStart?.Invoke();
            _startTime = DateTime.UtcNow;
            _endTime = _startTime.AddSeconds(secondsDuration);

            ToggleTimerText(true);

            StartCoroutine(StartTimer(secondsDuration));
        }

        public void ToggleTimerText(bool state)
        {
            _timerText.gameObject.SetActive(state);
        }

        // Update is called once per frame
        void Update()
        {
            if (!CprIsActive)
            {
                return;
            }

            TimeSpan remainingTime = _endTime.Subtract(DateTime.UtcNow);

            // Once past the end time, the text keeps its last value until StopCpr runs.
            if (remainingTime < TimeSpan.Zero)
            {
                return;
            }

            // Remaining time is formatted as minutes and seconds; for example, 90 seconds shows
            // 01:30.
            _timerText.text = new DateTime(remainingTime.Ticks).ToString("mm:ss");
        }

        private IEnumerator StartTimer(float secondsDuration)
        {
            yield return new WaitForSeconds(secondsDuration);

            // An earlier StopCpr stops this coroutine, so it cannot end a later session.
            StopCpr();
        }

        public void StopCpr()
        {
            StopAllCoroutines();
            CprIsActive = false;
            OnCprFinish?.Invoke();
            _timerText.text = string.Empty;
            ToggleTimerText(false);
            _startTime = DateTime.MinValue;
            _endTime = DateTime.MinValue;
        }
    }
}
