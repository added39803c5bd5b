/*
 * Carries the settings of one light inside a light group, each kept as a raw string so it can be
 * stored and reloaded unchanged. GetSingleJson writes those strings, plus the inherited relative
 * position and rotation, into a flat LitJson object. The getters parse one field each on demand;
 * most use TryParse and log a warning and return false when the text doesn't parse, leaving their
 * out value at 0. GetLightColor instead goes through GetColorByString and falls back to
 * transparent black.
 */
using LitJson;
using System;
using UnityEngine;

namespace MinoLix.Game.Main
{
    /// <summary>
    /// 打组灯光单个数据
    /// </summary>
    public class LightSingleDetailInfo : SingleDetailInfo
    {
        #region 数据存放
        /// <summary>
        /// 灯光类型
        /// </summary>
        public string m_LightType;
        /// <summary>
        /// 灯光强度
        /// </summary>
        public string m_Intensity;
        /// <summary>
        /// 面光源 宽度
        /// </summary>
        public string m_Width;
        /// <summary>
        /// 面光源 长度
        /// </summary>
        public string m_Lengh;
        /// <summary>
        /// 灯光颜色
        /// </summary>
        public string m_Color;
        /// <summary>
        /// 灯光照射范围
        /// </summary>
        public string m_Rang;
        /// <summary>
        /// 灯光质感数据
        /// </summary>
        public string m_Ies;
        /// <summary>
        /// 灯光色温
        /// </summary>
        public string m_Temperature;
        /// <summary>
        /// 阴影偏移
        /// </summary>
        public string m_ShadowBias;
        /// <summary>
        /// 灯光遮蔽 范围（Angle）
        /// </summary>
        public string m_Cutoff;
        /// <summary>
        /// 光照细分
        /// </summary>
        public string m_Subdivs;

        /// <summary>
        /// 强度单位
        /// </summary>
        public string m_Units;
        /// <summary>
        /// 色值模式
        /// </summary>
        public string m_ColorMode;
        /// <summary>
        /// 投射阴影
        /// </summary>
        public string m_IsCastShadows;
        /// <summary>
        /// 双面
        /// </summary>
        public string m_IsDoubleSided;
        /// <summary>
        /// 不可见
        /// </summary>
        public string m_IsInvisible;
        /// <summary>
        /// 无衰减
        /// </summary>
        public string m_IsNoDecay;
        /// <summary>
        /// 天光入口
        /// </summary>
        public string m_IsSkylightPortal;
        /// <summary>
        /// 存储辐照度贴图
        /// </summary>
        public string m_IsStoreWithIrradianceMap;
        /// <summary>
        /// 影响漫射
        /// </summary>
        public string m_IsAffectDiffuse;
        /// <summary>
        /// 影响高光
        /// </summary>
        public string m_IsAffectSpecular;
        /// <summary>
        /// 影响反射
        /// </summary>
        public string m_IsAffectReflections;
        /// <summary>
        /// 光通量
        /// </summary>
        public string m_IntensityAt;
        /// <summary>
        /// 区域光长度
        /// </summary>
        public string m_EmitLength;
        /// <summary>
        /// 区域光宽度
        /// </summary>
        public string m_EmitWidth;
        /// <summary>
        /// 区域光半径
        /// </summary>
        public string m_EmitRadius;
        /// <summary>
        /// 区域光对比度
        /// </summary>
        public string m_Contrast;
        /// <summary>
        /// 区域光漫射柔滑边
        /// </summary>
        public string m_SoftenDiffuseEdge;
        /// <summary>
        /// 阴影所采用的方式
        /// </summary>
        public string m_ShadowGenerator;
        /// <summary>
        /// 强度类型
        /// </summary>
        public string m_IntensityType;
        /// <summary>
        /// 区域光照射类型
        /// </summary>
        public string m_EmitLightType;
        /// <summary>
        /// 仅环境照明
        /// </summary>
        public string m_IsAmbientOnly;
        #endregion
        /// <summary>
        /// Replaces the base entry with a light-specific shape. Only "pos" and "rot" come from
        /// SingleDetailInfo, so guid, size, scale and materials are not written. Each value is the
        /// raw field string, with no parsing or checking, and the keys keep the spellings used
        /// here, including "lengh" and "rang", which any reader of this object must match.
        /// </summary>
        public override JsonData GetSingleJson()
        {
            // The indexer assignments in the initializer run in order on the new JsonData, making
            // it a JSON object whose keys appear in this sequence.
            JsonData data = new JsonData()
            {
                ["pos"] = m_strRelativePosition,
                ["rot"] = m_strRelativeRotation,
                ["lightType"] = m_LightType,
                ["intensity"] = m_Intensity,
                ["color"] = m_Color,
                ["width"] = m_Width,
                ["lengh"] = m_Lengh,
                ["rang"] = m_Rang,
                ["ies"] = m_Ies,
                ["temperature"] = m_Temperature,
                ["shadowBias"] = m_ShadowBias,
                ["cutoff"] = m_Cutoff,
                ["subdivs"] = m_Subdivs,
                ["units"] = m_Units,
                ["colorMode"] = m_ColorMode,
                ["isCastShadows"] = m_IsCastShadows,
                ["isDoubleSided"] = m_IsDoubleSided,
                ["isInvisible"] = m_IsInvisible,
                ["isNoDecay"] = m_IsNoDecay,
                ["isSkylightPortal"] = m_IsSkylightPortal,
                ["isStoreWithIrradianceMap"] = m_IsStoreWithIrradianceMap,
                ["isAffectDiffuse"] = m_IsAffectDiffuse,
                ["isAffectSpecular"] = m_IsAffectSpecular,
                ["isAffectReflections"] = m_IsAffectReflections,
                ["intensityAt"] = m_IntensityAt,
                ["emitLength"] = m_EmitLength,
                ["emitWidth"] = m_EmitWidth,
                ["emitRadius"] = m_EmitRadius,
                ["contrast"] = m_Contrast,
                ["softenDiffuseEdge"] = m_SoftenDiffuseEdge,
                ["shadowGenerator"] = m_ShadowGenerator,
                ["intensityType"] = m_IntensityType,
                ["emitLightType"] = m_EmitLightType,
                ["isAmbientOnly"] = m_IsAmbientOnly
            };

            return data;
        }

        #region 新格式 
        /// <summary>
        /// 获取光源颜色
        /// </summary>
        /// <returns></returns>
        public Color32 GetLightColor()
        {
            // m_Color must be set: a null string throws at GetColorByString's length check, while
            // an empty one yields transparent black.
            return GetColorByString(m_Color);
        }
        /// <summary>
        /// 获取灯光强度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetIntensity(out float result)
        {
            // TryParse uses the current culture and leaves result at 0 when m_Intensity is null,
            // empty or not a number; no warning is logged on this path.
            float.TryParse(m_Intensity, out result);
            return true;
        }
        /// <summary>
        /// 获取灯光类型
        /// </summary>
        /// <param name="lightTyp"></param>
        /// <returns></returns>
        public bool GetLightType(out LightType lightTyp)
        {
            // Area is the value the caller receives when parsing fails.
            lightTyp = LightType.Area;
            int tempType = int.MaxValue;
            // The number maps straight onto UnityEngine.LightType values, so "2" yields
            // LightType.Point, while a name such as "Point" does not parse and takes the warning
            // branch.
            if(int.TryParse(m_LightType,out tempType))
            {
                lightTyp = (LightType)tempType;
                return true;
            }
            // The warning is logged on every call, so repeated reads of a bad value log
            // repeatedly.
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 lightTyp数据有误！");
            return false;
        }
        /// <summary>
        /// 获取灯光面宽度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetWidth(out float result)
        {
            // Like the other numeric getters here, float.TryParse runs with the current culture,
            // unlike the invariant-culture parsing of positions in SingleDetailInfo. "0.5" can
            // therefore fail where the decimal separator is a comma, leaving result at 0.
            if(float.TryParse(m_Width,out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetWidth 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取灯光面长度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetLengh(out float result)
        {
            // A null or empty m_Lengh also lands in the false branch, with result 0.
            if (float.TryParse(m_Lengh, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetLengh 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取灯光照射范围
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetRang(out float result)
        {
            // Range text such as "300" parses to 300, and a value with a unit suffix such as
            // "300cm" fails.
            if (float.TryParse(m_Rang,out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetRang 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取灯光质感数据
        /// </summary>
        /// <param name="ies"></param>
        /// <returns></returns>
        public bool GetIes(out string ies)
        {
             // When the field is null or empty, ies falls back to "default.ies", so ies is always
             // usable even when the method reports false; any non-empty text, even whitespace, is
             // returned as is.
             if(!string.IsNullOrEmpty(m_Ies))
            {
                ies = m_Ies;
                return true;
            }
            ies = "default.ies";
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetIes 数据有误！已被赋于默认值");
            return false;
        }
        /// <summary>
        /// 获取灯光色温
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetTemperature(out float result)
        {
            // Example: "6500" parses to 6500 and returns true, while "6500K" fails and leaves 0.
            if (float.TryParse(m_Temperature, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetTemperature 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取阴影偏移
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetShadowBias(out float result)
        {
            // A negative bias such as "-0.005" parses, since float.TryParse accepts a leading
            // sign.
            if (float.TryParse(m_ShadowBias, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetShadowBias 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取灯光遮蔽范围
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetCutoff(out float result)
        {
            // The parsed angle is returned as read, with no clamping.
            if (float.TryParse(m_Cutoff, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetShadowBias 数据有误！");
            return false;
        }

        /// <summary>
        /// 获取灯光细分
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetSubdivs(out int result)
        {
            // int.TryParse rejects decimals, so "8" gives 8 while "8.0" fails and leaves 0.
            if (int.TryParse(m_Subdivs, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetSubdivs 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取强度单位
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetUnits(out int result)
        {
            // Units text must be an integer: "1" returns true with 1, and an empty string returns
            // false with 0.
            if (int.TryParse(m_Units, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetUnits 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取色值模式
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetColorMode(out int result)
        {
            if (int.TryParse(m_ColorMode, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetColorMode 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取投射阴影
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetCastShadows(out Byte result)
        {
            // Flags are stored as byte text. "0" and "1" parse, as does any whole number up to
            // 255, so "2" returns true with 2. "true", "false", "-1" and "256" fail and leave 0.
            if (Byte.TryParse(m_IsCastShadows, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetCastShadows 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取双面
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetDoubleSided(out byte result)
        {
            if (Byte.TryParse(m_IsDoubleSided, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetDoubleSided 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取不可见
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetInvisible(out byte result)
        {
            if (Byte.TryParse(m_IsInvisible, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetInvisible 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取无衰退
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetNoDecay(out byte result)
        {
            // Same byte rule as GetCastShadows; a null m_IsNoDecay returns false with result 0
            // rather than throwing.
            if (Byte.TryParse(m_IsNoDecay, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 NoDecay 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取天光入口
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetSkylightPortal(out byte result)
        {
            // Returns the raw byte, not a bool, so the caller decides how to treat a nonzero
            // value.
            if (Byte.TryParse(m_IsSkylightPortal, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetSkylightPortal 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取辐照度贴图
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetStoreWithIrradianceMap(out byte result)
        {
            if (Byte.TryParse(m_IsStoreWithIrradianceMap, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetStoreWithIrradianceMap 数据有误！");
            return false;
        }

        /// <summary>
        /// 获取影响漫射
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetAffectDiffuse(out byte result)
        {
            if (Byte.TryParse(m_IsAffectDiffuse, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAffectDiffuse 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取影响镜面
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetAffectSpecular(out byte result)
        {
            if (Byte.TryParse(m_IsAffectSpecular, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAffectSpecular 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取影响反射
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>

        public bool GetAffectReflections(out byte result)
        {
            if (Byte.TryParse(m_IsAffectReflections, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetAffectReflections 数据有误！");
            return false;
        }

        /// <summary>
        /// 获取光通量
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetIntensityAt(out float result)
        {
            // Failure here is reported through both the return value and a warning.
            if (float.TryParse(m_IntensityAt, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetIntensityAt 数据有误！");
            return false;
        }

        /// <summary>
        /// 获取区域光长度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetEmitLength(out float result)
        {
            // Emit length, width and radius are parsed independently, so a caller can get true for
            // width and false for length from the same entry.
            if (float.TryParse(m_EmitLength, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitLength 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取区域光宽度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetEmitWidth(out float result)
        {
            if (float.TryParse(m_EmitWidth, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitWidth 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取区域光半径
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetEmitRadius(out float result)
        {
            if (float.TryParse(m_EmitRadius, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitRadius 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取区域光对比度
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetContrast(out float result)
        {
            // Contrast parses as any float, including values above 1 or below 0.
            if (float.TryParse(m_Contrast, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetContrast 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取区域光漫射柔滑边
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>

        public bool GetSoftenDiffuseEdge(out float result)
        {
            if (float.TryParse(m_SoftenDiffuseEdge, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetSoftenDiffuseEdge 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取阴影所采用的方式
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetShadowGenerator(out int result)
        {
            // "0" returns true with 0, which matches the result left by a failed parse, so only
            // the return value tells the two apart.
            if (int.TryParse(m_ShadowGenerator, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetShadowGenerator 数据有误！");
            return false;
        }
        /// <summary>
        /// 获取强度类型：0-默认（电脑）1-光通⾥(lumen)2-光强度(cd)3-照度(lux）
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetIntensityType(out int result)
        {
            // Parsing only checks that the text is an integer, so "4" also returns true with 4.
            if (int.TryParse(m_IntensityType, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetIntensityType 数据有误！");
            return false;
        }

        /// <summary>
        /// 获取区域光照射类型
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public bool GetEmitLightType(out int result)
        {
            if (int.TryParse(m_EmitLightType, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitLightType 数据有误！");
            return false;
        }
        public bool GetAmbientOnly(out byte result)
        {
            // Read like the other byte flags: "1" gives 1 and true.
            if (Byte.TryParse(m_IsAmbientOnly, out result))
            {
                return true;
            }
            Debug.LogWarning("HSLightSingleDetailInfo：灯光打组 GetEmitLightType 数据有误！");
            return false;
        }
        #endregion

        /// <summary>
        /// 根据RGBA字符串返回一个Color32对象
        /// </summary>
        /// <param name="p_sVec4"></param>
        /// <returns></returns>
        private Color32 GetColorByString(string p_sVec4)
        {
            // 如果颜色字符串为空，则返回默认颜色
            if(p_sVec4.Length <= 0)
            {
                // new Color() is (0,0,0,0) and converts implicitly to a Color32 with every channel
                // 0, that is, transparent black.
                return new Color();
            }
            // 先去除括号
            p_sVec4 = p_sVec4.Replace("RGBA", "").Replace("(", "").Replace(")", "");
            // Example: "RGBA(255,128,0,255)" loses "RGBA" and the parentheses, becomes
            // "255,128,0,255" and splits into four parts.
            string[] sVec = p_sVec4.Split(',');
            byte r, g, b, a;
            // 如果格式正确
            if(sVec != null && sVec.Length == 4 && byte.TryParse(sVec[0], out r) && byte.TryParse(sVec[1], out g) && byte.TryParse(sVec[2], out b) && byte.TryParse(sVec[3], out a))
            {
                // Each part must be a whole number from 0 to 255, so a part with decimals such as
                // "1.0", or a value of 300, fails and falls to the transparent-black return;
                // spaces around a number are accepted.
                return new Color32( r,  g, b, a);
            }

            return new Color();
        }
    }
}
