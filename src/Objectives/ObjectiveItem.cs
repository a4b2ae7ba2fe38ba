/*
 * Shows one objective's name and a checkbox that is visible once the objective is complete,
 * refreshing whenever the objective raises CompletedEvent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Objectives
{
    public class ObjectiveItem : MonoBehaviour
    {
        [SerializeField] private Image _checkbox;
        [SerializeField] private Text _objectivesText;
        [SerializeField] private Image _objectiveBox;

        private Objective _objective;

        public void SetupObjectiveItem(Objective objective)
        {
            _objective = objective;
            RefreshStatus();
            // Refreshes first so the item is correct before any event arrives.
            _objective.CompletedEvent += RefreshStatus;
        }

        private void OnDestroy()
        {
            // Items that were never set up have no objective; set-up items unsubscribe so a later
            // CompletedEvent does not reach a destroyed item.
            if (_objective != null)
                _objective.CompletedEvent -= RefreshStatus;
        }

        void RefreshStatus()
        {
            _checkbox.gameObject.SetActive(_objective.IsComplete);
            _objectivesText.text = _objective.Name;
        }
    }
}
