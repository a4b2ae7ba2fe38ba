/*
 * Kinds of key button: character, Enter, Backspace and Back.
 */
namespace WelmeLin.Interactions
{
    public enum KeyButtonType
    {
        Character,
        Enter,
        Backspace,
        Back
    }
}
