/*
 * Holds lights in an ordered list whose index is the layer order: MoveBottomLayer puts a light at
 * index 0 and MoveTopLayer at the last index. AddLight and RemoveLight skip a light already
 * present or absent, and each move method does nothing for a light not in the layer. GetLights
 * hands out the live list, so a caller that edits it changes the layer itself.
 */
using System.Collections.Generic;
namespace MinoLix.Game.HSLightLayers
{
    class LightLayer
    {
        private List<EmLight> m_Lights = new List<EmLight>();

        //构造方法
        public LightLayer()
        {

        }

        /// <summary>
        /// Copies the elements of lights into the layer's own list, so later changes to the
        /// caller's list don't reach it; unlike AddLight, duplicates in lights are kept.
        /// </summary>
        public LightLayer(List<EmLight> lights)
        {
            m_Lights.Clear();
            m_Lights.AddRange(lights);
        }

        /// <summary>
        /// 清空图层
        /// </summary>
        public void ClearLayer()
        {
            m_Lights.Clear();
        }

        /// <summary>
        /// 追加图层数据
        /// </summary>
        private void AddLights(List<EmLight> lights)
        {
            // Appends without the duplicate check that AddLight makes.
            m_Lights.AddRange(lights);
        }

        /// <summary>
        /// 获取所有灯光
        /// </summary>
        /// <returns></returns>
        public List<EmLight> GetLights()
        {
            // Returns the internal list itself, not a copy.
            return m_Lights;
        }

        /// <summary>
        /// 增加灯光
        /// </summary>
        /// <param name="light"></param>
        public void AddLight(EmLight light)
        {
            if (!m_Lights.Contains(light))
            {
                m_Lights.Add(light);
            }
            
        }

        /// <summary>
        /// 移除灯光
        /// </summary>
        /// <param name="light"></param>
        public void RemoveLight(EmLight light)
        {
            if (m_Lights.Contains(light))
            {
                m_Lights.Remove(light);
            }
            
        }

        /// <summary>
        /// 图层向上移动一层
        /// </summary>
        /// <param name="light"></param>
        public void MoveUpLayer(EmLight light)
        {
            if(m_Lights.Contains(light))
            {
                int index = m_Lights.IndexOf(light);
                // The last element is already on top and stays put; otherwise it is reinserted one
                // slot later: [A,B,C] moving A gives index 0, [B,C] after removal, then insert at
                // 1 gives [B,A,C].
                if (index != m_Lights.Count - 1)
                {
                    m_Lights.Remove(light);
                    m_Lights.Insert(++index, light);
                }

            }
            
        }

        /// <summary>
        /// 移动顶层
        /// </summary>
        /// <param name="light"></param>
        public void MoveTopLayer(EmLight light)
        {
            if (m_Lights.Contains(light))
            {
                // The index is taken before removal: with [A,B,C] and A, index is 2, removal
                // leaves [B,C], and inserting at 2 appends, giving [B,C,A].
                int index = m_Lights.Count-1;
                m_Lights.Remove(light);
                m_Lights.Insert(index, light);
            }
            
        }

        /// <summary>
        /// 图层向下移动一层
        /// </summary>
        /// <param name="light"></param>
        public void MoveDownLayer(EmLight light)
        {
            if (m_Lights.Contains(light))
            {
                int index = m_Lights.IndexOf(light);
                // Index 0 is already the bottom; otherwise [A,B,C] moving C gives index 2, removal
                // leaves [A,B], and insert at 1 gives [A,C,B].
                if (index != 0)
                {
                    m_Lights.Remove(light);
                    m_Lights.Insert(--index, light);
                }

            }
           
        }

        /// <summary>
        /// 移动底层
        /// </summary>
        /// <param name="light"></param>
        public void MoveBottomLayer(EmLight light)
        {
            if (m_Lights.Contains(light))
            {
                m_Lights.Remove(light);
                m_Lights.Insert(0, light);
            }
               
        }



    }
}
