/*
 * Groups child objectives: Begin subscribes to each child's completion and then begins it. Each
 * completion event rechecks whether every child reports IsComplete and completes the group when
 * they all do. The forced paths only force the children, so the group itself finishes through that
 * same check.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class MultipleObjectivesObjective : Objective
    {
        [SerializeField] private List<Objective> _objectives = new List<Objective>();
        
        public override void Begin()
        {
            base.Begin();

            foreach (var objective in _objectives)
            {
                // Subscribing before Begin lets a child that completes during its own Begin still
                // be counted.
                objective.CompletedEvent += CheckObjectives;
                objective.Begin();
            }
        }

        public override void Complete()
        {
            base.Complete();

            foreach (var objective in _objectives)
            {
                objective.CompletedEvent -= CheckObjectives;
            }
        }

        private void CheckObjectives()
        {
            // With an empty list this is never reached, since only child events call this check.
            bool allObjectivesComplete = true;
            
            foreach (var objective in _objectives)
            {
                if (objective.IsComplete == false)
                    allObjectivesComplete = false;
            }

            if (allObjectivesComplete)
            {
                Complete();
            }
        }

        public override void ForceComplete()
        {
            foreach (var objective in _objectives)
            {
                objective.ForceComplete();
            }
        }

        public override void ForceCompleteInstant()
        {
            foreach (var objective in _objectives)
            {
                objective.ForceCompleteInstant();
            }
        }
    }
}
