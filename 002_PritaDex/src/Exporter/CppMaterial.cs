namespace PritaDex.Exporter
{
    /// <summary>
    /// One material of a scene: its name and its packed MATINFO.
    /// </summary>
    public struct CppMaterial
    {
        public string MaterialName;
        public MATINFO MatInfo;

        public void SetMaterialName(string strName)
        {
            MaterialName = strName ?? "";
        }
    }
}
