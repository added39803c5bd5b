/*
 * Holds light settings for the game: LightInfo records which Unity LightType a light uses. Each
 * other class derives from ObservedEvent and adds no members of its own, so its distinct type is
 * the only thing that sets it apart from the others. The classes cover intensity, colour, size,
 * shadow, IES, emission and exclusion-list settings.
 */
namespace MinoLix.Game
{
    using UnityEngine;

    /// <summary>
    /// Plain holder for a light's kind, set once through its only constructor and readable or
    /// replaceable through the public field.
    /// </summary>
    public class LightInfo
    {
        /// <summary>
        /// The Point initializer is always overwritten, because the only constructor assigns this
        /// field from its argument.
        /// </summary>
        public LightType m_eLigthType  = LightType.Point;
        /// <summary>
        /// Any LightType value is accepted with no check. For example, new
        /// LightInfo(LightType.Spot) yields an instance whose field reads Spot.
        /// </summary>
        public LightInfo(LightType eType)
        {
            // After this assignment the field can still be changed by any code, since it is public
            // and not readonly.
            m_eLigthType = eType;
        }
    }

    //灯光的强度
    public class LightIntensity : ObservedEvent
    {
    }

    //灯的dx宽度
    public class LightWidth : ObservedEvent
    {
    }

    //灯的长度
    public class LightLength : ObservedEvent
    {
    }

    //灯光颜色
    public class LightColor : ObservedEvent
    {
    }

    //灯光范围
    public class LightRange : ObservedEvent
    {
    }

    //light高度
    public class LightHeight : ObservedEvent
    {
    }

    //夹角
    public class LightAngle : ObservedEvent
    {
    }

    //IES文件
    public class LightIES : ObservedEvent
    {
    }

    //颜色参数
    public class LightTemperature : ObservedEvent
    {
    }

    //阴影偏移量
    public class LightShadowBias : ObservedEvent
    {
    }

    //截面距离
    public class LightCutoff : ObservedEvent
    {
    }

    //分段值
    public class LightSubdivs : ObservedEvent
    {
    }

    //灯光单位
    public class LightUnits : ObservedEvent
    {
    }

    //颜色空间
    public class LightColorMode : ObservedEvent
    {
    }

    //投射阴影
    public class LightIsCastShadows : ObservedEvent
    {
    }

    //双面灯光
    public class LightIsDoubleSided : ObservedEvent
    {
    }

    //是否隐藏灯光
    public class LightIsInvisible : ObservedEvent
    {
    }

    //天光入口
    public class LightIsSkylightPortal : ObservedEvent
    {
    }

    //灯光衰减
    public class LightIsNoDecay : ObservedEvent
    {
    }

    //存储到发光贴图
    public class LightIsStoreWithIrradianceMap : ObservedEvent
    {
    }

    //影响漫反射
    public class LightIsAffectDiffuse : ObservedEvent
    {
    }

    //影响等专反射
    public class LightIsAffectSpecular : ObservedEvent
    {
    }

    //影响反射
    public class LightIsAffectReflections : ObservedEvent
    {
    }

    //灯光强度计算
    public class LightIntensityAt : ObservedEvent
    {
    }

    //自发长度
    public class LightEmitLength : ObservedEvent
    {
    }

    //自发宽度
    public class LightEmitWidth : ObservedEvent
    {
    }

    //自发半径
    public class LightEmitRadius : ObservedEvent
    {
    }

    //对比度
    public class LightContrast : ObservedEvent
    {
    }

    //漫反射柔化
    public class LightSoftenDiffuseEdge : ObservedEvent
    {
    }

    //是否产生阴影
    public class LightShadowGenerator : ObservedEvent
    {
    }

    //光度控制类型
    public class LightIntensityType : ObservedEvent
    {
    }

    //自发光形状
    public class LightEmitLightType : ObservedEvent
    {
    }

    //只有环境光
    public class HSLightIsAmbientOnly : ObservedEvent
    {
    }

    //排除阴影名字列表
    public class LightExecludeNameList : ObservedEvent
    {
    }

    //排除阴影ID列表
    public class LightExecludeIndexList : ObservedEvent
    {
    }
}
