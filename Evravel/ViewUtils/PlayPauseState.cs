/*
 * Play and pause states, with Play as 0 and Pause as 1.
 */
namespace Evravel.ViewUtils
{
    public enum PlayPauseState
    {
        Play = 0,
        Pause
    }
}
