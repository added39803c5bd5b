/*
 * Picks between logging out and exiting the whole application.
 */
namespace MinoLix.Game
{
    public enum SysOperationType
    {
        Logout,
        ExitApp
    }
}
