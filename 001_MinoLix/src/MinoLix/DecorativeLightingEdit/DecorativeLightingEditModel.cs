using MinoLix.UIMgr;

namespace MinoLix.DecorativeLightingEdit
{
    /// <summary>
    /// Model of the decorative-lighting editor, which the overlook state names beside the drop
    /// ceiling editor's model. It holds no data: nothing reads or writes any yet.
    /// </summary>
    public class DecorativeLightingEditModel : UIModel
    {
    }
}
