/*
 * One internal method applies an EmMaterial with optional extra data and returns a bool.
 */
using MinoLix.Game;

namespace MinoLix
{
    internal interface IMaterialChange
    {
        bool ChangeMaterial(EmMaterial mat, object data = null);
    }
}
