/*
 * Holds the data for uploading a new cupboard: the selected parts, the main part's width, height
 * and depth, an optional image, and a fixed list of category labels. SetSelectCupboardParts is the
 * entry point; it stores the parts, then takes the dimensions from the main part's spawn info and
 * rebuilds the categories.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.CupboardTool
{
    class NewCupboardUploadModel : UIModel
    {
        public string m_strImagePath = "";

        List<Object3D> SubObj3Ds;
        Object3D MainObj3D;
        public List<string> m_CategoryList = new List<string>();
        
        public Texture2D m_RawTexture;
        public float m_fWidth;
        public float m_fHeight;
        public float m_fDepth;
        public float m_fAngle;
        public float m_fClearance;

        public void SetSelectCupboardParts(List<Object3D> objs)
        {
            // The first element becomes the main part, and the loop below copies every element
            // into SubObj3Ds, the first one included; an empty list throws here.
            MainObj3D = objs[0];
            SubObj3Ds = new List<Object3D>();
            for (int i = 0; i < objs.Count; i++)
            {
                SubObj3Ds.Add(objs[i]);
            }

            InitData();
        }

        void InitData()
        {
            if (MainObj3D != null)
            {
                SpawnInfo spawnInfo = MainObj3D.GetSpawnInfo();

                m_fWidth = spawnInfo.GetSize().x;
                m_fHeight = spawnInfo.GetSize().y;
                m_fDepth = spawnInfo.GetSize().z;
            }

            InitCategoryList();
        }

        public void SetTexture(string strPath, Texture2D tex)
        {
            m_strImagePath = strPath;
            m_RawTexture = tex;
        }

        public void InitCategoryList()
        {
            // Clearing first keeps repeated calls from adding the three labels twice.
            m_CategoryList.Clear();

            m_CategoryList.Add("地柜");
            m_CategoryList.Add("中柜");
            m_CategoryList.Add("中高柜");
        }
    }
}
