/*
 * Groups the current floor's lights into three LightLayer objects held on a shared singleton: area
 * lights, spot and point lights, and a third layer that starts empty. InitLightLayer builds all
 * three from the floor that House returns at call time. It has to run before the add and remove
 * methods, which do nothing while their layer is still null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.Game.HSLightLayers
{
    internal class LightLayerMgr : Sington<LightLayerMgr>
    {

        private LightLayer m_AreaLightLayer;      //大面积光源Layer  
        private LightLayer m_SpotAndPointLightLayer; //小面积光源 和 点光源 

        private LightLayer m_FixedLightLayer;   //固有光源

        public LightLayer AreaLightLayer
        {
            get
            {
                return m_AreaLightLayer;
            }
            set
            {
                m_AreaLightLayer = value;
            }
        }

        public LightLayer SpotAndPointLightLayer
        {
            get
            {
                return m_SpotAndPointLightLayer;
            }
            set
            {
                m_SpotAndPointLightLayer = value;
            }
        }

        public LightLayer FixedLightLayer
        {
            get
            {
                return m_FixedLightLayer;
            }
            set
            {
                m_FixedLightLayer = value;
            }
        }

        /// <summary>
        /// Each call replaces all three layers with new objects, so lights added earlier through
        /// the Add methods are kept only if the floor's own lists return them. The false argument
        /// is passed straight to both floor light queries.
        /// </summary>
        public void InitLightLayer()
        {

            MinoLix.Game.HouseManager.Floor floor = MinoLix.Game.HouseManager.House.Instance().GetCurrentFloor();
            List<EmLight> listLight = floor.GetAllAreaLights(false);
            m_AreaLightLayer = new LightLayer(listLight);

            List<EmLight> listroom = floor.GetAllSpotAndPointLights(false);
            m_SpotAndPointLightLayer = new LightLayer(listroom);

            m_FixedLightLayer = new LightLayer();
        }

        /// <summary>
        /// The null check makes the call a silent no-op before InitLightLayer or after a setter
        /// assigns null; every add and remove method below has the same guard.
        /// </summary>
        public void AddAreaLightLayer(EmLight light)
        {
            if (m_AreaLightLayer != null)
            {
                m_AreaLightLayer.AddLight(light);
            }
        }

        public void AddSpotAndPointLightLayer(EmLight light)
        {
            if (m_SpotAndPointLightLayer != null)
            {
                m_SpotAndPointLightLayer.AddLight(light);
            }
        }



        public void AddFixedLightLayer(EmLight light)
        {
            if (m_FixedLightLayer != null)
            {
                m_FixedLightLayer.AddLight(light);
            }
        }

        public void RemoveAreaLightLayer(EmLight light)
        {
            if (m_AreaLightLayer != null)
            {
                m_AreaLightLayer.RemoveLight(light);
            }
        }

        public void RemoveSpotAndPointLightLayer(EmLight light)
        {
            if (m_SpotAndPointLightLayer != null)
            {
                m_SpotAndPointLightLayer.RemoveLight(light);

            }
        }

    }
}
