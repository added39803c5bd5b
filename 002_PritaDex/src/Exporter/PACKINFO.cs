using System.Collections.Generic;
using UnityEngine;

namespace PritaDex.Exporter
{
    /// <summary>
    /// Gathers what a scene pack needs from meshes: their materials and textures.
    /// </summary>
    public static class PACKINFO
    {
        /// <summary>
        /// Adds each material on the meshes' renderers to materials (once per material name) and
        /// each diffuse texture to textures under its export file name (the texture's name with
        /// ".tga"). Filters without a renderer, and empty material slots, add nothing.
        /// </summary>
        public static void EnumMaterials(List<MeshFilter> meshFilters, ref List<HSMaterial> materials,
            ref Dictionary<string, TGADATA> textures)
        {
            if (materials == null)
            {
                materials = new List<HSMaterial>();
            }
            if (textures == null)
            {
                textures = new Dictionary<string, TGADATA>();
            }
            foreach (MeshFilter filter in meshFilters)
            {
                MeshRenderer renderer = filter != null ? filter.GetComponent<MeshRenderer>() : null;
                if (renderer == null)
                {
                    continue;
                }
                foreach (Material material in renderer.sharedMaterials)
                {
                    if (material == null || materials.Exists(m => m.m_strName == material.name))
                    {
                        continue;
                    }
                    HSMaterial item = new HSMaterial();
                    item.m_strName = material.name;
                    MATINFO info = new MATINFO();
                    Color color = material.color;
                    info.DiffuseColor = new FVector(color.r, color.g, color.b);
                    info.DiffuseBoost = 1;
                    info.DiffuseTextureUVScale = new FVector2D(material.mainTextureScale.x, material.mainTextureScale.y);
                    Texture2D texture = material.mainTexture as Texture2D;
                    if (texture != null)
                    {
                        string strFile = texture.name + ".tga";
                        info.DiffuseTexture.InitFromString(strFile);
                        info.DiffuseSize = new FVector2D(texture.width, texture.height);
                        if (!textures.ContainsKey(strFile))
                        {
                            textures[strFile] = ToTga(texture);
                        }
                    }
                    item.m_MatInfo.MatInfo = info;
                    item.m_MatInfo.SetMaterialName(material.name);
                    materials.Add(item);
                }
            }
        }

        private static TGADATA ToTga(Texture2D texture)
        {
            // Rows go from the bottom up, a TGA file's default order.
            TGADATA data = new TGADATA();
            data.Width = texture.width;
            data.Height = texture.height;
            data.Pixels = new byte[data.Width * data.Height * 4];
            int i = 0;
            for (int y = 0; y < data.Height; ++y)
            {
                for (int x = 0; x < data.Width; ++x)
                {
                    Color32 pixel = texture.GetPixel(x, y);
                    data.Pixels[i++] = pixel.b;
                    data.Pixels[i++] = pixel.g;
                    data.Pixels[i++] = pixel.r;
                    data.Pixels[i++] = pixel.a;
                }
            }
            return data;
        }
    }
}
