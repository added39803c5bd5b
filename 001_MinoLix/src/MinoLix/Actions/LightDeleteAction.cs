/*
 * After the base undo has run, each non-null entry in m_DeletedObjs is registered again as a light
 * layer through LightsEditOperation.AddHSLightLayer.
 */
namespace MinoLix.Actions
{
    public class LightDeleteAction : Obj3DDeleteAction
    {
        public override void Undo()
        {
            base.Undo();
            for (int i = 0; i < m_DeletedObjs.Count; i++)
            {
                if(m_DeletedObjs[i] != null)
                {
                    Sington<LightsEdit.LightsEditOperation>.Instance().AddHSLightLayer(m_DeletedObjs[i] as Game.EmLight);
                }
            }
        }
    }
}
