/*
 * Scene-wide singleton that logs objective starts and completions and drives a single tooltip for
 * them. It records the objectives that are its direct children and creates one tooltip at Start,
 * for VR or for mobile. It shows or hides that tooltip for objectives that ask for one. Objectives
 * whose parent holds a MultipleObjectivesObjective are skipped, so only the group itself is logged
 * and shown.
 */
using System.Linq;
using System.Collections.Generic;
using WelmeLin.Logs;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Objectives
{
    public class ObjectivesManager : Singleton<ObjectivesManager>
    {
        [SerializeField] private ObjectivesTooltip _objectivesTooltipPrefab;
        private ObjectivesTooltip _objectivesTooltip;
        [SerializeField] private ObjectivesTooltipTouchscreen _objectivesTooltipTouchscreenPrefab;
        private ObjectivesTooltipTouchscreen _objectivesTouchscreenTooltip;
        
        public List<Objective> RootObjectives { get; set; }

        private void Awake()
        {
            // GetComponentsInChildren also returns nested objectives, so the parent filter keeps
            // only direct children; e.g. a group's own child objectives are excluded.
            RootObjectives = GetComponentsInChildren<Objective>().Where(o => o.transform.parent == transform).ToList();
        }

        private void Start()
        {
            // On a platform that is neither VR nor mobile no tooltip is created, and ShowTooltip
            // and HideTooltip then do nothing.
            if (PlatformManager.IsVr)
            {
                _objectivesTooltip = Instantiate(_objectivesTooltipPrefab, transform);
                _objectivesTooltip.ForceHide();
            }
            else if (PlatformManager.IsMobile)
            {
                _objectivesTouchscreenTooltip = Instantiate(_objectivesTooltipTouchscreenPrefab, transform);
                _objectivesTouchscreenTooltip.ForceHide();
            }
        }

        public void StartedObjective(Objective objective)
        {
            // The objective must have a parent transform or this lookup throws; the same holds in
            // CompletedObjective.
            if (objective.transform.parent.gameObject.GetComponent<MultipleObjectivesObjective>() != null)
                return;
            
            LogManager.Log($"Started objective \"{objective.Name}\"");
            
            if (objective.ShowTooltip)
                ShowTooltip(objective);
        }

        public void CompletedObjective(Objective objective)
        {
            if (objective.transform.parent.gameObject.GetComponent<MultipleObjectivesObjective>() != null)
                return;
            
            LogManager.Log($"Completed objective \"{objective.Name}\"");

            if (objective.ShowTooltip)
                HideTooltip();
        }

        private void ShowTooltip(Objective objective)
        {
            if (PlatformManager.IsVr)
            {
                _objectivesTooltip.Show(objective, objective.TooltipTarget, objective.Name,
                    objective.Icon);
                _objectivesTooltip.GetComponent<LookAtActiveCamera>().UpdateActiveCamera();
            }
            else if (PlatformManager.IsMobile)
            {
                _objectivesTouchscreenTooltip.Show(objective, objective.TooltipTarget, objective.Name,
                    objective.Icon);
            }
        }

        private void HideTooltip()
        {
            if (PlatformManager.IsVr)
            {
                // OnCompleted runs before Hide, so the completion fill and sound play during the
                // tooltip's one-second delay before it disappears.
                _objectivesTooltip.OnCompleted();
                _objectivesTooltip.Hide();
            }
            else if (PlatformManager.IsMobile)
            {
                _objectivesTouchscreenTooltip.OnCompleted();
                _objectivesTouchscreenTooltip.Hide();
            }
        }
    }
}
