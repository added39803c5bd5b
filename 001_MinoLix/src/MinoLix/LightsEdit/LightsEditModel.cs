using MinoLix.UIMgr;

namespace MinoLix.LightsEdit
{
    /// <summary>
    /// Model the light editor's view is bound with. The view keeps its own state (the light
    /// groups live in the floor's LightGroupMgr), so the model holds no data.
    /// </summary>
    internal class LightsEditModel : UIModel
    {
    }
}
