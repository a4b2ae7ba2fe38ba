/*
 * Shows a keypad when the objective begins and completes once the player enters exactly the
 * configured string. Wrong entries are ignored and leave the keypad open. Both success and forced
 * completion unsubscribe from the keypad and hide it.
 */
using WelmeLin.Interactions;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class EnterKeyPadObjective : Objective
    {
        [SerializeField] private KeyPad _keyPad;
        [SerializeField] private string _expectedString;

        public override void Begin()
        {
            base.Begin();
            _keyPad.gameObject.SetActive(true);
            _keyPad.StartKeyPad(_expectedString);
            _keyPad.OnEnterPressed += KeyPadEntered;
        }

        /// <summary>
        /// The comparison is exact and case-sensitive. A mismatch returns without touching the
        /// keypad, so the player can try again.
        /// </summary>
        public void KeyPadEntered(string inputString)
        {
            if (inputString != _expectedString)
                return;
            
            _keyPad.OnEnterPressed -= KeyPadEntered;
            _keyPad.Reset();
            _keyPad.gameObject.SetActive(false);
            Complete();
        }

        public override void Complete()
        {
            // A forced completion closes the keypad too.
            _keyPad.OnEnterPressed -= KeyPadEntered;
            _keyPad.gameObject.SetActive(false);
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
