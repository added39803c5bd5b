namespace MinoLix.Game
{
}
