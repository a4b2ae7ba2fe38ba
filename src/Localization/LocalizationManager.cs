/*
 * Keeps the current language on a scene singleton and logs it through LogManager when the object
 * wakes.
 */
using WelmeLin.Logs;
using WelmeLin.Utils;

namespace WelmeLin.Localization
{
    public class LocalizationManager : Singleton<LocalizationManager>
    {
        public Language CurrentLanguage;

        private void Awake()
        {
            LogManager.Log("Current language is set to " + CurrentLanguage.ToString());
        }
    }
}
