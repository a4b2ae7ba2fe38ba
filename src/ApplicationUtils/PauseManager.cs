/*
 * Freezes and restores game time by setting Time.timeScale to 0 or 1, logging each change, with a
 * flag that can lock the current state.
 */
using WelmeLin.Logs;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.ApplicationUtils
{
    /// <summary>
    /// Pausing stops game time; while CanChangePauseState is off, Pause and Resume change nothing.
    /// </summary>
    public class PauseManager : Singleton<PauseManager>
    {
        public bool CanChangePauseState { get; set; } = true;

        public void SetCanChangePauseState(bool state)
        {
            CanChangePauseState = state;
        }

        public void Pause()
        {
            if (!CanChangePauseState)
                return;

            LogManager.Log("Paused");
            Time.timeScale = 0.0f;
        }

        public void Resume()
        {
            if (!CanChangePauseState)
                return;

            LogManager.Log("Resumed");
            // Resume always sets 1, not whatever scale was in force before Pause.
            Time.timeScale = 1.0f;
        }
    }
}
