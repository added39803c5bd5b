/*
 * Swaps the materials of a set of object parts as one undoable step. OnInstantiate takes a
 * List<Object3DMaterialChange> as obj and one List<Resource> of the same length in args, and
 * records every part's current material; Execute and Redo build a new EmMaterial from each
 * resource and apply it, and Undo puts the recorded materials back by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Game;
using MinoLix.DatabaseTableObj;
using MinoLix.Game.Main;
using MinoLix.Tool;
using MinoLix.HUD;

namespace MinoLix.Actions
{
    /// <summary>
    /// 换物品材质的Action
    /// </summary>
    public class Obj3DMatChangeAction : ActionBase
    {
        override public void OnInstantiate(object obj, params object[] args)
        {
            var lstObject3DMaterialChanges = obj as List<Object3DMaterialChange>;
            if (lstObject3DMaterialChanges != null)
            {
                m_ChangeParts.AddRange(lstObject3DMaterialChanges);
            }
            // Exactly one extra argument is accepted; any other count throws.
            if (args.Length == 1)
            {
                var lstResources = args[0] as List<Resource>;
                if(lstResources == null)
                {
                    throw new System.ArgumentException("Obj3DMatChangeAction's second parameter must be a List<Resource>");
                }
                else if (lstResources.Count != lstObject3DMaterialChanges.Count)
                {
                    throw new System.ArgumentException("Obj3DMatChangeAction's two parameters must have same size");
                }
                m_NewResources.AddRange(lstResources);
            }
            else
            {
                throw new System.ArgumentException("Obj3DMatChangeAction need another parameter as List<Resource>");
            }
            for (int i = 0; i < m_ChangeParts.Count; ++i)
            {
                EmMaterial m_OldMaterial = null;
                if (m_ChangeParts[i].Owner != null)
                {
                    m_OldMaterial = m_ChangeParts[i].GetObj3DMaterial();
                    if (m_OldMaterial != null)
                    {
                        m_OldMaterials.Add(m_OldMaterial);
                    }
                }
            }
            // Throws unless every part has an owner and a current material, which keeps
            // m_OldMaterials index-aligned with m_ChangeParts: with 3 parts and one ownerless,
            // only 2 are recorded and this fails.
            if (m_ChangeParts.Count != m_OldMaterials.Count)
            {
                throw new ArgumentException("Obj3DMatChangeAction null material found");
            }
        }
        override public bool Execute()
        {
            int nTargetCount = 0;
            for (int i = 0; i < m_ChangeParts.Count; ++i)
			{
            	// Skips null parts, ownerless parts and null resources; each call builds a fresh
            	// EmMaterial.
            	if (m_ChangeParts[i] != null && m_ChangeParts[i].Owner != null && m_NewResources[i] != null && m_ChangeParts[i].ChangeObj3DMaterial(new EmMaterial(m_NewResources[i])))
            	{
                        nTargetCount++;
            	}
			}
            // True when at least one part changed, e.g. 2 of 3 succeeding.
            return nTargetCount > 0;
        }
        override public void Redo()
        {
            Execute();
        }

        override public void Undo()
        {
            for (int i = 0; i < m_ChangeParts.Count; ++i)
            {
                if ((m_ChangeParts[i] != null) && (m_ChangeParts[i].Owner != null) && (m_OldMaterials[i] != null))
                {
                    m_ChangeParts[i].ChangeObj3DMaterial(m_OldMaterials[i]);
                }
            }
        }

        #region Private Parts
        /// <summary>
        /// These three lists share indices: resource i replaces part i's material, recorded as old
        /// material i.
        /// </summary>
        private List<Resource> m_NewResources = new List<Resource>();
        private List<Object3DMaterialChange> m_ChangeParts = new List<Object3DMaterialChange>();
        private List<EmMaterial> m_OldMaterials = new List<EmMaterial>();
        #endregion
    }
}
