/*
 * Changes the material on one polygon as an undoable action and remembers the polygon's previous
 * material for Undo. The new material arrives either as a ready EmMaterial or as a Resource that
 * is turned into one on first use.
 */
using System;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using UnityEngine;

namespace MinoLix.Actions
{
	public class BspMatChangeAction : ActionBase
    {
        private FlagPolygon m_Polygon;
        //保存老的.
        private EmMaterial m_OldMaterial;

        //保存新的.
        private EmMaterial m_NewMaterial;

        private Resource m_NewResource;

        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Polygon = obj as FlagPolygon;
            // The old material is recorded only when the polygon has a brush, the same condition
            // every other method checks before acting.
            if (m_Polygon != null && m_Polygon.Brush != null)
            {
                m_OldMaterial = m_Polygon.Material;
            }

            //为新的赋值.
            if (args.Length > 0)
            {
                if (args[0] is EmMaterial)
                {
                    m_NewMaterial = args[0] as EmMaterial;
                }
                else if (args[0] is Resource)
                {
                    m_NewResource = args[0] as Resource;
                }
                else
                {
                    // ActionManager.Begin catches this, logs it and leaves no pending action.
                    throw (new System.ArgumentException("BspMatChangeAction can only accept HSMaterial or Resource instance for the new material."));
                }
            }
        }

        private bool ChangeNewMaterial()
        {
            if (m_NewMaterial == null)
            {
                // Built once from the resource; Redo reuses the same instance afterwards.
                m_NewMaterial = new EmMaterial(m_NewResource);
            }
            return m_Polygon.ChangeMaterial(m_NewMaterial,null);
        }

        public override bool Execute()
        {
            if (m_Polygon != null && m_Polygon.Brush != null)
            {
                // ChangeMaterial's result decides whether ActionManager commits or discards the
                // change.
                return ChangeNewMaterial();
            }
            return false;
        }

        public override void Redo()
        {
            if (m_Polygon != null && m_Polygon.Brush != null)
            {
                ChangeNewMaterial();
            }
        }

        public override void Undo()
        {
            if (m_Polygon != null && m_Polygon.Brush != null)
            {
                m_Polygon.ChangeMaterial(m_OldMaterial,null);
            }
        }
    }
}
