using System.Collections.Generic;
using WelmeLin.InteractiveObjects;
using UnityEngine;

namespace WelmeLin.Objectives
{
    /// <summary>
    /// Begin only raises the monitoring flag; nothing shown here reacts to a hover, so completion
    /// comes through the forced paths.
    /// </summary>
    public class HoverObjectObjective : Objective
    {
        [SerializeField] private InteractiveObjectProxy _objectProxy;
        private bool _isMonitoring;
        private List<InteractiveHand> _interactiveHands = new List<InteractiveHand>();

        /// <summary>
        /// Empty; Unity still calls it, but it does nothing.
        /// </summary>
        private void Start()
        {
        }

        public override void Begin()
        {
            base.Begin();
            _isMonitoring = true;
        }

        private void Update()
        {
            if (!_isMonitoring)
                return;
        }

        public override void Complete()
        {
            base.Complete();
            _isMonitoring = false;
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
