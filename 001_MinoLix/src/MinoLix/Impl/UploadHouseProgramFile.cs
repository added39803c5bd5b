using MinoLix.Game.Event;
using MinoLix.Game.HouseManager;

namespace MinoLix.Impl
{
    /// <summary>
    /// Uploads a saved 3D plan: the same form as a house (UploadHouseFile), sent to the plan URLs;
    /// its type field says 3D.
    /// </summary>
    internal class UploadHouseProgramFile : UploadHouseFile
    {
        public UploadHouseProgramFile(string url, HouseInfo houseInfo, string strGuid, string strImgUrl, UploadHouseFileEvent evt)
            : base(url, houseInfo, strGuid, strImgUrl, evt)
        {
        }
    }
}
