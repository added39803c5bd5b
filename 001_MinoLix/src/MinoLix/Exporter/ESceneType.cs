/*
 * Internal enum of two export scene kinds, HRAY as 0 and VRAY as 1.
 */
namespace MinoLix.Exporter
{
    enum ESceneType
    {
        HRAY,
        VRAY
    }
}
