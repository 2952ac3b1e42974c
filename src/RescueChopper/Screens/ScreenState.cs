/*
 * Lifecycle states of a screen, including transitions on and off.
 */
namespace RescueChopper.Screens
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
