/*
 * Base for all objectives. Begin reports the start to the ObjectivesManager singleton and marks
 * the objective active. Complete acts only while active: it reports completion, sets the flags and
 * raises CompletedEvent. Subclasses run their own per-frame checks and define the two
 * force-completion variants.
 */
using System;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public abstract class Objective : MonoBehaviour, IObjective
    {
        public string Name;
        public Sprite Icon;
        public Transform TooltipTarget;
        public bool ShowTooltip = true;
        public bool IsComplete { get; set; }
        public bool IsActive { get; set; }

        public event Action CompletedEvent;

        private void OnValidate()
        {
            // Runs in the editor when values change. It renames the GameObject to its 1-based
            // sibling index plus Name, so a third child named "Check" becomes "3 - Check".
            gameObject.name = (gameObject.transform.GetSiblingIndex() + 1) + " - " + Name;
        }

        public virtual void Begin()
        {
            Singleton<ObjectivesManager>.Instance.StartedObjective(this);
            IsActive = true;
        }

        public virtual void Complete()
        {
            // This guard makes repeated or late calls harmless, so a subclass whose check keeps
            // passing cannot complete twice or raise the event twice.
            if (!IsActive)
                return;

            Singleton<ObjectivesManager>.Instance.CompletedObjective(this);
            IsActive = false;
            IsComplete = true;
            if (CompletedEvent != null)
                CompletedEvent();
        }

        public abstract void ForceComplete();
        public abstract void ForceCompleteInstant();

        /// <summary>
        /// Unity also calls a public method with this name in the editor when the component is
        /// added or reset.
        /// </summary>
        public virtual void Reset()
        {
            IsActive = false;
            IsComplete = false;
        }
    }
}
