namespace PritaDex.Exporter
{
    /// <summary>
    /// A material found on exported meshes: its name and the material info the scene takes.
    /// </summary>
    public class HSMaterial
    {
        public string m_strName;
        public CppMaterial m_MatInfo;
    }
}
