/*
 * Logs a quit message, then asks Unity to quit, from a singleton component.
 */
using WelmeLin.Logs;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.ApplicationUtils
{
    public class ApplicationManager : Singleton<ApplicationManager>
    {
        public void Quit()
        {
            LogManager.Log("Quitting application");
            Application.Quit();
        }
    }
}
