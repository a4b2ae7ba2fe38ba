/*
 * Shows a panel with a button labelled with the command text when the objective begins, and
 * completes when that button is clicked. Complete clears the label, removes the listener and hides
 * the panel before the base completion, on forced paths too.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Objectives
{
    public class SpeechCommandMobileObjective : Objective
    {
        [SerializeField] private string _speechCommandString;
        [SerializeField] private GameObject _mobileSpeechPanel;
        [SerializeField] private Button _mobileSpeechButton;
        [SerializeField] private Text _mobileSpeechButtonText;

        public override void Begin()
        {
            base.Begin();
            _mobileSpeechButtonText.text = _speechCommandString;
            // Complete is the listener itself, so the first click removes it and later clicks have
            // no effect.
            _mobileSpeechButton.onClick.AddListener(Complete);
            _mobileSpeechPanel.SetActive(true);
        }

        public override void Complete()
        {
            _mobileSpeechButtonText.text = string.Empty;
            _mobileSpeechButton.onClick.RemoveListener(Complete);
            _mobileSpeechPanel.SetActive(false);
            base.Complete();
        }

        public override void ForceComplete()
        {
            Complete();
        }

        public override void ForceCompleteInstant()
        {
            Complete();
        }
    }
}
