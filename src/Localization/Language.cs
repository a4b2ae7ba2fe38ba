/*
 * Languages for captions and localization; only English is defined.
 */
namespace WelmeLin.Localization
{
    public enum Language
    {
        English
    }
}
