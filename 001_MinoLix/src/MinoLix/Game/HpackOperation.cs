/*
 * Operation codes: None is 0 and DeleteFile is 1.
 */
namespace MinoLix.Game
{
    public enum HpackOperation
    {
        None = 0,
        DeleteFile = 1
    }
}
