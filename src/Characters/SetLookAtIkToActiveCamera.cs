/*
 * Keeps the LookAtIK on the same object aimed at whichever camera the player views manager reports
 * as active. It is set once in Start and again on each view change event.
 */
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.PlayerCamera;
using RootMotion.FinalIK;

namespace WelmeLin.Characters
{
    public class SetLookAtIkToActiveCamera : MonoBehaviour
    {
        private LookAtIK _lookAtIk;

        public void Start()
        {
            _lookAtIk = GetComponent<LookAtIK>();

            LookAtActiveCamera();

            Singleton<PlayerViewsManager>.Instance.OnPlayerViewChanged += LookAtActiveCamera;
        }

        private void OnDestroy()
        {
            // The singleton may already be gone during teardown, so the unsubscription is skipped
            // then.
            if (Singleton<PlayerViewsManager>.Instance != null)
            {
                Singleton<PlayerViewsManager>.Instance.OnPlayerViewChanged -= LookAtActiveCamera;
            }
        }

        private void LookAtActiveCamera()
        {
            _lookAtIk.solver.target = Singleton<PlayerViewsManager>.Instance.ActiveCamera.transform;
        }
    }
}
