/*
 * Player view kinds: the gameplay view or the touchscreen view.
 */
namespace WelmeLin.PlayerCamera
{
    public enum PlayerViewType
    {
        Gameplay,
        Touchscreen
    }
}
