/*
 * Sequence step that optionally shows a panel, waits for a click on a UI button, and finishes on
 * that click or on skip. Its Finish removes the click listener and hides the panel again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Wait/Wait For Ui Button")]
    public class WaitForUiButton : SequenceAction
    {
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _buttonPanel;
        
        public override void InternalPlay()
        {
            // The panel is optional; the button must be assigned.
            if (_buttonPanel != null)
                _buttonPanel.SetActive(true);
                
            _button.onClick.AddListener(Finish);
        }

        public override void Finish()
        {
            // The listener is removed before the base Finish, so a later click on the same button
            // does not end this step again.
            _button.onClick.RemoveListener(Finish);
            
            base.Finish();
            
            if (_buttonPanel != null)
                _buttonPanel.SetActive(false);
        }

        public override void Skip()
        {
            Finish();
        }
    }
}
