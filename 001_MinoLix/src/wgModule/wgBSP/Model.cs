/*
 * A TModel using StandardMeshFactory, with no edit-mode execution attribute.
 */
namespace wgModule.wgBSP
{
    public class Model : TModel<StandardMeshFactory>
    {
    }
}
