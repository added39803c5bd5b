/*
 * Declares an Uploader subclass that adds no members of its own.
 */
using MinoLix.UploadMgr;

namespace MinoLix.Implement
{
    class UploadCombineInfo : Uploader
    {
    }
}
