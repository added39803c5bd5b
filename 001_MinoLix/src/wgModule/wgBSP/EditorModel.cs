/*
 * A TModel using StandardMeshFactory whose Unity callbacks also run in edit mode.
 */
namespace wgModule.wgBSP
{
    using UnityEngine;

    [ExecuteInEditMode]
    public class EditorModel : TModel<StandardMeshFactory>
    {
    }
}
