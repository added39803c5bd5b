/*
 * Holds a saved camera view (type, field of view, viewport, rotation, camera and character
 * positions, level) and converts it to and from a JSON object through LitJson. SerializeOut writes
 * every field, with vectors and rects as comma-joined strings, and SerializeIn reads the same keys
 * back. The two methods must agree on key names and on component order. The file also declares the
 * camera type enum that the view stores.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public enum ECameraType
{
    EyeCamera = 0,
    Roaming2DCamera,
    TopView,
    OverLook,
    Roam,
}

namespace MinoLix.RenderView
{
    public struct CameraVisualStruct
    {
        public ECameraType CameraType { get; set; }
        public float Fov { get; set; }
        public Rect ViewPort { get; set; }
        public Quaternion Rotation { get; set; }
        public Vector3 CamrPosition { get; set; }
        public Vector3 CharaterPosition { get; set; }

        public int Level { get; set; }

        public void SerializeIn(string jData)
        {
            // A null string or an empty object leaves the struct as it was.
            if (jData == null)
                return;
            var hashStruct = JsonMapper.ToObject<Dictionary<string, object>>(jData);
            if (hashStruct == null || hashStruct.Count == 0)
                return;

            // When RenderSolution is present it wins and is shifted by one, e.g. RenderSolution
            // "2" gives Level 3; otherwise Level is cast straight from the stored value, which
            // requires it to be held as an int.
            if (hashStruct.ContainsKey("RenderSolution"))
                Level = int.Parse(hashStruct["RenderSolution"].ToString()) + 1;
            else
                Level = (int)hashStruct["Level"];

            // Enum.Parse accepts either a member name or its numeric value as text, so CameraTag
            // can be read back in either form.
            CameraType = (ECameraType)Enum.Parse(typeof(ECameraType), hashStruct["CameraTag"].ToString());
            Fov = float.Parse(hashStruct["Fov"].ToString());
            // Vectors and rects are stored as comma-joined strings, e.g. "0,0,1,1" for x, y,
            // width, height. They are written and parsed with the invariant culture, so the decimal
            // separator does not depend on the user's locale.
            var viewport = hashStruct["ViewPort"].ToString().Split(',');
            // A missing key, or a string with fewer parts than expected, throws here, and any
            // properties already assigned keep their new values.
            ViewPort = new Rect(float.Parse(viewport[0], CultureInfo.InvariantCulture), float.Parse(viewport[1], CultureInfo.InvariantCulture), float.Parse(viewport[2], CultureInfo.InvariantCulture), float.Parse(viewport[3], CultureInfo.InvariantCulture));
            viewport = hashStruct["Rotation"].ToString().Split(',');
            Rotation = new Quaternion(float.Parse(viewport[0], CultureInfo.InvariantCulture), float.Parse(viewport[1], CultureInfo.InvariantCulture), float.Parse(viewport[2], CultureInfo.InvariantCulture), float.Parse(viewport[3], CultureInfo.InvariantCulture));
            viewport = hashStruct["CamrPosition"].ToString().Split(',');
            CamrPosition = new Vector3(float.Parse(viewport[0], CultureInfo.InvariantCulture), float.Parse(viewport[1], CultureInfo.InvariantCulture), float.Parse(viewport[2], CultureInfo.InvariantCulture));
            viewport = hashStruct["CharaterPosition"].ToString().Split(',');
            CharaterPosition = new Vector3(float.Parse(viewport[0], CultureInfo.InvariantCulture), float.Parse(viewport[1], CultureInfo.InvariantCulture), float.Parse(viewport[2], CultureInfo.InvariantCulture));
        }

        public string SerializeOut()             
        {
            var hashStruct = new Dictionary<string, object>();
            // Only Level is written, never RenderSolution, so data produced here always takes the
            // Level branch when read back.
            hashStruct["Level"] = Level;
            hashStruct["CameraTag"] = CameraType;
            // Fov is stored as a double, and SerializeIn reads it back through its string form.
            hashStruct["Fov"] = (double)Fov;
            hashStruct["ViewPort"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", ViewPort.x, ViewPort.y, ViewPort.width, ViewPort.height);
            hashStruct["Rotation"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Rotation.x, Rotation.y, Rotation.z, Rotation.w);
            hashStruct["CamrPosition"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", CamrPosition.x, CamrPosition.y, CamrPosition.z);
            hashStruct["CharaterPosition"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", CharaterPosition.x, CharaterPosition.y, CharaterPosition.z);
            return JsonMapper.ToJson(hashStruct);
        }
    }
}
