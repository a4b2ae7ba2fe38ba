/*
 * Waits for the watched proxy's hover event after Begin, and the first hover received while
 * monitoring completes the objective. Complete both clears the flag and unsubscribes, so later
 * hovers do nothing. A hover already in progress when Begin runs is only seen if the proxy raises
 * the event again.
 */
using System.Collections.Generic;
using WelmeLin.InteractiveObjects;
using UnityEngine;

namespace WelmeLin.Objectives
{
    /// <summary>
    /// Completes when the watched object is hovered while monitoring.
    /// </summary>
    public class HoverObjectObjective : Objective
    {
        [SerializeField] private InteractiveObjectProxy _objectProxy;
        private bool _isMonitoring;
        private List<InteractiveHand> _interactiveHands = new List<InteractiveHand>();

        private void Start()
        {
        }

        public override void Begin()
        {
            base.Begin();
            _isMonitoring = true;
            _objectProxy.OnHoveredEvent += OnHovered;
        }

        /// <summary>
        /// The proxy argument is not used; any hover of the watched object counts.
        /// </summary>
        private void OnHovered(InteractiveObjectProxy proxy)
        {
            if (_isMonitoring)
                Complete();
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
            _objectProxy.OnHoveredEvent -= OnHovered;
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
