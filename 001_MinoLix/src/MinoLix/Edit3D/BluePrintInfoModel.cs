using MinoLix.UIMgr;

namespace MinoLix.Edit3D
{
    /// <summary>
    /// The model UIHelper binds with BluePrintInfoView. The view fetches and shows the house
    /// model's details itself, so the model holds nothing.
    /// </summary>
    public class BluePrintInfoModel : UIModel
    {
    }
}
