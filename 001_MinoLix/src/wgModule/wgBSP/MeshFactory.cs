/*
 * Callback interface for building a model's render mesh piece by piece. Vertices, per-vertex
 * attributes, indices and material ranges arrive through the OnInsert methods. Reset,
 * OnPostSetting, OnMeshCreated and OnCreateMeshFailed cover the surrounding steps.
 */
using System;

namespace wgModule.wgBSP
{
    public abstract class MeshFactory
    {
        public abstract void OnCreateMeshFailed(BaseModel model, int error);
        public abstract void OnMeshCreated(BaseModel model);
        public abstract void OnInsertVertex(BaseModel model, float x, float y, float z);
        public abstract void OnInsertVertexIndex(BaseModel model, int nIndex);
        public abstract void Reset(BaseModel model);
        public abstract void OnInsertNormal(BaseModel model, float x, float y, float z);
        public abstract void OnInsertTangent(BaseModel model, float x, float y, float z);
        public abstract void OnInsertBinormal(BaseModel model, float x, float y, float z);
        public abstract void OnInsertUV(BaseModel model, float u, float v);
        /// <summary>
        /// Each material range covers nTriangleCount triangles, which is three times as many
        /// indices, starting at nStartIndex in the index stream.
        /// </summary>
        public abstract void OnInsertMaterial(BaseModel model, string pszMatName, UInt32 nStartIndex, UInt32 nTriangleCount, int nSurfFlags);
        public abstract void OnPostSetting(BaseModel model);
    }
}
