/*
 * Base for a Unity component that stands for one wgBSP model. It holds the native handle and the
 * fixed transform from wgBSP space to Unity space. It also offers helpers that mesh factories call
 * to replace the generated mesh object and to resolve material names. Subclasses supply OnNotify
 * to react to observed events.
 */
using System;

namespace wgModule.wgBSP
{
    using UnityEngine;
    using MinoLix;

    public abstract class BaseModel : MonoBehaviour, IObserver
    {
        public enum TexcoordVDirection
        {
            Up,
            Down,
        }
        public Matrix4x4 wgSpace2UnityMatrix
        {
            get
            {
                // The constructor takes columns, so a point (x, y, z) maps to (x, -z, y).
                Matrix4x4 change = new Matrix4x4(
                    new Vector4(1,0,0,0),
                    new Vector4(0,0,1,0),
                    new Vector4(0,-1,0,0),
                    new Vector4(0,0,0,1));

                //wgBSP 0.01m == 1cm. Unity is 1m.
                Matrix4x4 scale = Matrix4x4.TRS(
                    Vector3.zero, 
                    Quaternion.identity, 
                    new Vector3(0.01f, 0.01f, 0.01f));

                // The scale is applied first and then the axis swap: wgBSP (100, 200, 300) becomes
                // (1, 2, 3), then Unity (1, -3, 2).
                return change * scale;
            }
        }
        public TexcoordVDirection UnityVDirection
        {
            get
            {
                return TexcoordVDirection.Up;
            }
        }
        /// <summary>
        /// Native model handle, which stays IntPtr.Zero until a subclass assigns it.
        /// </summary>
        internal IntPtr innerData
        {
            get;set;
        } = IntPtr.Zero;

        /// <summary>
        /// Any previous SurfFlagsMesh child is torn down first, its children before the object
        /// itself. The loop ends because DestroyImmediate removes each child at once, which lowers
        /// childCount.
        /// </summary>
        public virtual SurfFlagsMapping CreateEmptyMesh()
        {
            var meshTransform = transform.Find("SurfFlagsMesh");
            if (meshTransform != null)
            {
                while(meshTransform.childCount>0)
                {
                    DestroyImmediate(meshTransform.GetChild(0).gameObject);
                }
                DestroyImmediate(meshTransform.gameObject);
            }
            GameObject newMesh = new GameObject("SurfFlagsMesh", new Type[] { typeof(SurfFlagsMapping) });
            var newTransform = newMesh.transform;
            // An identity local transform makes the mesh vertices sit in this model's local space.
            newTransform.SetParent(transform);
            newTransform.localPosition = Vector3.zero;
            newTransform.localRotation = Quaternion.identity;
            newTransform.localScale = Vector3.one;
            newTransform.SetAsLastSibling();

            return newTransform.GetComponent<SurfFlagsMapping>();
        }
        public virtual void DestroyMesh()
        {
            var meshTransform = transform.Find("Mesh");
            if(meshTransform!=null)
            {
                DestroyImmediate(meshTransform.gameObject);
            }
        }
        public abstract void OnNotify(object sender, ObservedEvent e);

        static Material m_DefaultMaterial;
        static Material DefaultMaterial {
            get {
                // The material is loaded once and kept in a static. If the load fails or the asset
                // is not a Material, the field stays null and the load is retried on the next
                // access.
                if (m_DefaultMaterial == null)
                    m_DefaultMaterial = Resources.Load("Materials/DefaultBSPMaterial") as Material;
                return m_DefaultMaterial;
            }
        }
        /// <summary>
        /// Only the name DefaultBSPMaterial resolves here; any other name gives null unless an
        /// override handles it.
        /// </summary>
        public virtual Material GetMaterial(string materialName)
        {
            switch (materialName)
            {
                case "DefaultBSPMaterial":
                    return DefaultMaterial;
                default:
                    break;
            }
            return null;
        }
    }
}
