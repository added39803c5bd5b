using System.IO;
using UnityEngine;

namespace MinoLix.DatabaseTableObj
{
    /// <summary>
    /// A model asset (row of Resource): names, guid, goods and company ids, the asset urls (full
    /// and low detail), size, placement and times. The asset file is kept in the persistent data
    /// folder as "Resources/&lt;Guid&gt;&lt;extension of the url&gt;", unless a custom path was set.
    /// </summary>
    public class Resource : TableBase
    {
        private string m_strCustomPath = null;

        public string Name { get; set; }

        public string MeshName { get; set; }

        public string Guid { get; set; }

        public string GoodId { get; set; }

        public string MapId { get; set; }

        public string CompanyId { get; set; }

        public string AssetUrl { get; set; }

        public string LowAssetUrl { get; set; }

        public float X { get; set; }

        public float Y { get; set; }

        public float Z { get; set; }

        public int Position { get; set; }

        public int UpdateTime { get; set; }

        public int CreateTime { get; set; }

        public string cid0 { get; set; }

        public string cid1 { get; set; }

        public string cid2 { get; set; }

        public string ImgUrl { get; set; }

        /// <summary>
        /// Description of the asset; a material made from the resource takes it as its business
        /// when none was given. The Resource table holds no column for it.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The file the asset is loaded from: the custom path when one was set, else the download
        /// path.
        /// </summary>
        public string AssetPath
        {
            get { return string.IsNullOrEmpty(m_strCustomPath) ? GetAssetPathByLevel() : m_strCustomPath; }
        }

        public override string GetTableName()
        {
            return "Resource";
        }

        /// <summary>
        /// Makes the asset load from path instead of the download path.
        /// </summary>
        public void SetCurtomPath(string path)
        {
            m_strCustomPath = path;
        }

        /// <summary>
        /// The url to download: the full asset, or the low-detail one when there is no full asset.
        /// </summary>
        public string GetAssetUrlByLevel()
        {
            return string.IsNullOrEmpty(AssetUrl) ? LowAssetUrl : AssetUrl;
        }

        /// <summary>
        /// Where the downloaded asset is kept (the folder is created); the custom path when one was
        /// set.
        /// </summary>
        public string GetAssetPathByLevel()
        {
            if (!string.IsNullOrEmpty(m_strCustomPath))
            {
                return m_strCustomPath;
            }
            string strUrl = GetAssetUrlByLevel() ?? "";
            int nQuery = strUrl.IndexOf('?');
            string strExt = Path.GetExtension(nQuery >= 0 ? strUrl.Substring(0, nQuery) : strUrl);
            string strDir = Path.Combine(Application.persistentDataPath, "Resources");
            Directory.CreateDirectory(strDir);
            return Path.Combine(strDir, Guid + strExt);
        }

        /// <summary>
        /// The model's size in meters: width X, height Y, depth Z.
        /// </summary>
        public Vector3 GetSize()
        {
            return new Vector3(X, Y, Z);
        }

        /// <summary>
        /// Takes every column value of other (a newer record of the same asset) into this one;
        /// the row id and a custom path stay. Nothing changes when other is null.
        /// </summary>
        public void Copy(Resource other)
        {
            if (other == null)
            {
                return;
            }
            foreach (System.Reflection.PropertyInfo prop in typeof(Resource).GetProperties())
            {
                if (prop.CanWrite && prop.Name != "Id")
                {
                    prop.SetValue(this, prop.GetValue(other, null), null);
                }
            }
        }

        /// <summary>
        /// A copy of the record; all fields are values or strings, so nothing is shared.
        /// </summary>
        public Resource DeepCopy()
        {
            return (Resource)MemberwiseClone();
        }
    }
}
