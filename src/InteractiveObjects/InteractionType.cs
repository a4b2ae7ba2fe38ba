/*
 * Two ways an interactive object is used: press or touch.
 */
namespace WelmeLin.InteractiveObjects
{
    public enum InteractionType
    {
        Press,
        Touch
    }
}
