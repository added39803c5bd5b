/*
 * Carries a single flag asking for something to be shown or hidden.
 */
namespace MinoLix.Game
{
    public struct ShowHideCommand
    {
        public bool bShow;
    }
}
