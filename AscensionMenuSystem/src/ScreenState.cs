/*
 * Four screen states: transitioning on, active, transitioning off, hidden.
 */
namespace Ascension.MenuSystem
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
