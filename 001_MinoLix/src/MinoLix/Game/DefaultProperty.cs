/*
 * Serves application defaults read on demand from the config manager reached through
 * Sington<ConfigFileMgr>: units, window resolutions, auto-save options, size limits for walls,
 * floors and lights, resource paths, sizes, and materials and textures loaded through Resources.
 * Most properties keep a private static cache with a sentinel value (empty string, null, -1,
 * Vector3.zero or Quaternion.identity) and only query config while the cache still holds that
 * sentinel. Setters write both the cache and the config entry. Init must run once at startup: it
 * loads the UI textures into GLDraw, starts the logo load, applies the collision flag and, when
 * AppInitState reads 0, probes the hardware to choose and persist a mesh level. SerializeOut and
 * SerializeIn write and read the house's default materials as a "Default" XML node, and the
 * material names that SerializeIn records are used later by SerializeOut and GetDefaultMaterial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MinoLix.Manager.ConfigMgr;
using UnityEngine;
using MinoLix.Utility;
using MinoLix.Tool;
using MinoLix.Manager;
using MinoLix.Setting;
using MinoLix.Game.HouseManager;
using MinoLix.FilePathMgr;

namespace MinoLix.Game {
/// <summary>
/// Each config lookup passes two leading group strings. Most members use DefaultProperty twice;
/// RenderInfo, RealTimeSeting, ResourceLoadModel, AppInit and ExceptionHandling select other
/// groups. All caches are process-wide statics with no locking, so two threads reading a property
/// for the first time can each query the config manager and write the same field.
/// </summary>
public static class DefaultProperty {

     
    #region 单位
    /// <summary>
    /// An empty string means "not read yet". The getter re-queries config while this stays empty,
    /// so a missing entry is looked up again on every access to UNIT, and also to UNIT_RATIO,
    /// UNIT_CHANGE_RATIO and UNIT_DECIMAL_DIGITS, which all read UNIT.
    /// </summary>
    private static string s_strUnit = "";    
    /// <summary>
    /// 单位类型
    /// </summary>
    public static Unit UNIT
    {
        get
        {
            if (string.IsNullOrEmpty(s_strUnit))
            {
                s_strUnit = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "UNIT");
            }
            if (!string.IsNullOrEmpty(s_strUnit))
            {
                // The match is exact and case-sensitive, so "MM" or "metre" falls through to the
                // error log and the mm fallback. Such a value is not empty, so it stays cached and
                // is never re-read, and every later access logs the error again.
                if (s_strUnit == "mm") return Unit.mm;
                if (s_strUnit == "m") return Unit.m;
            }
            Debug.LogError(string.Format("[DefaultProperty.UNIT] failed to get value."));
            return Unit.mm;
        }
        set
        {
            // Enum ToString gives the member name, so Unit.mm is stored as "mm" and Unit.m as "m".
            // These are exactly the strings the getter compares, so a value set here reads back as
            // the same enum member.
            s_strUnit = value.ToString();
            // The cache is updated before the config write. The new unit therefore takes effect in
            // this process at once, whether or not the config manager saves it elsewhere.
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "UNIT", s_strUnit);
        }
    }
    #endregion 单位

    #region FOV
    /// <summary>
    /// 缺省fov值
    /// </summary>
    private static int n_defaultFov = 0;
    /// <summary>
    /// A value of zero or less counts as "not read". int.TryParse fails on a missing or non-numeric
    /// entry and writes 0 into the field, and the fallback then replaces it with 70. A configured
    /// "-5" parses, so it is returned without the fallback, but because it is still ≤ 0 the next
    /// access parses config again.
    /// </summary>
    public static int DEFAULT_FOV
    {
        get
        {
            if (n_defaultFov <= 0 && !int.TryParse(Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DEFAULTFOV"), out n_defaultFov))
            {
                // This fallback is reached only when parsing fails. It gives the field a positive
                // value, so after one failure the getter stops asking config and returns 70 until
                // the setter changes it.
                n_defaultFov = 70;
                Debug.LogError(string.Format("[DefaultProperty.DEFAULTFOV] failed to get value."));
            }
            return n_defaultFov;
        }
        set
        {
            // The setter does not check the range. Setting 0 stores and persists "0", and the
            // getter then treats it as unread, parses the same "0" back, and returns 0 on each
            // call.
            n_defaultFov = value;
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "DEFAULTFOV", n_defaultFov.ToString());
        }
    }
    #endregion FOV

    #region 单位转换比例
    /// <summary>
    /// 获取（当前设置）单位转换比例
    /// </summary>
    public static int UNIT_RATIO
    {
        get
        {
            // UNIT is evaluated up to twice per call, and each evaluation can log if the unit is
            // unreadable. Metres give 1 and millimetres give 1000. UNIT itself falls back to mm,
            // so the final return of 1 is reached only if UNIT yields some other enum member.
            if (UNIT == Unit.m) return 1;
            if (UNIT == Unit.mm) return 1000;
            return 1;
        }
    }
    #endregion 单位转换比例

    #region 单位转换比例浮点值0705
    /// <summary>
    /// 获取（当前设置）单位转换比例
    /// </summary>
    public static float UNIT_CHANGE_RATIO
    {
        get
        {
            // Unlike UNIT_RATIO, the metre case here yields 0.001 rather than 1, so the two
            // properties are not interchangeable. In millimetres both give 1000.
            if (UNIT == Unit.m) return 0.001f;
            if (UNIT == Unit.mm) return 1000;
            return 1;
        }
    }
    #endregion 单位转换比例浮点值

    #region 尺寸小数位數
    /// <summary>
    /// 获取当前单位的小数点保留位数
    /// </summary>
    public static string UNIT_DECIMAL_DIGITS
    {
        get
        {
            // These are .NET numeric format strings for ToString. Take 2.5 as an example: "f3"
            // renders it as "2.500" in metres, and "f0" renders 2500.0 as "2500" in millimetres.
            // The last return matches the mm case, so an unexpected unit formats with no decimals.
            if (UNIT == Unit.m) return "f3";
            if (UNIT == Unit.mm) return "f0";
            return "f0";
        }
    }
    #endregion 尺寸小数位數

    #region 分辨率
    /// <summary>
    /// Holds the raw stored form of the window size: either the literal "FullScreen" or
    /// "width*height", for example "1680*1050". Empty means not read yet.
    /// </summary>
    private static string s_strResolution = "";
    /// <summary>
    /// 当前分辨率
    /// </summary>
    private static string CURRENT_RESOLUTION
    {
        get
        {
            // The config is queried again while the cached text is empty, so an absent entry makes
            // every VCURRENT_RESOLUTION read go back to the config manager.
            if (string.IsNullOrEmpty(s_strResolution))
                s_strResolution = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "CURRENT_RESOLUTION");
            return s_strResolution;
        }
        set
        {
            s_strResolution = value;
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "CURRENT_RESOLUTION", s_strResolution);
        }
    }
    /// <summary>
    /// 窗口尺寸
    /// </summary>
    public static Vector2 VCURRENT_RESOLUTION
    {
        get
        {
            // The text is parsed again on every read; only the string is cached. An unreadable
            // value comes back as Vector2.zero, which the resolution list code also treats as
            // invalid.
            return GetResolution(CURRENT_RESOLUTION);
        }
        set
        {
            // A negative x is the full-screen marker. It matches the (-1,-1) that GetResolution
            // returns for "FullScreen", so the marker survives a set and a later get.
            if (value.x < 0)
            {
                CURRENT_RESOLUTION = "FullScreen";
            }
            else
            {
                // The components are truncated, not rounded, by the int cast: (1680.7, 1050.2) is
                // stored as "1680*1050". The separator must stay '*' because GetResolution splits
                // on it.
                CURRENT_RESOLUTION = string.Format("{0}*{1}", (int)value.x, (int)value.y);
            }
        }
    }
    /// <summary>
    /// 通过字符串获取分辨率
    /// </summary>
    /// <param name="resolution"></param>
    /// <returns></returns>
    private static Vector2 GetResolution(string resolution)
    {
        // Converts the stored text to a size. "FullScreen" becomes (-1,-1), "1440*900" becomes
        // (1440,900), and extra parts after the second are ignored, so "1*2*3" gives (1,2). A null
        // string, a missing '*' or a non-numeric part throws inside the try, and the catch turns
        // the result into Vector2.zero.
        Vector2 v2 = Vector2.zero;
        try
        {
            if (resolution == "FullScreen")
            {
                v2 = new Vector2(-1, -1);
            }
            else
            {
                string[] strs = resolution.Split('*');
                int width = int.Parse(strs[0]);
                int height = int.Parse(strs[1]);
                v2 = new Vector2(width, height);
            }
        }
        catch
        {
            v2 = Vector2.zero;
        }

        return v2;
    }
    /// <summary>
    /// Built-in list returned when the configured list yields no usable entry. Its first element is
    /// the (-1,-1) full-screen marker.
    /// </summary>
    private static List<Vector2> lst_vResolution = new List<Vector2>()
    {
        new Vector2(-1,-1),
        new Vector2(1680,1050),
        new Vector2(1440,900),
    };
    /// <summary>
    /// 分辨率列表
    /// </summary>
    private static string s_strResolutionList = null;
    /// <summary>
    /// This getter returns the shared list object itself. A caller that adds to or removes from it
    /// changes what every later caller sees.
    /// </summary>
    public static List<Vector2> RESOLUTION_LIST
    {
        get
        {
            List<Vector2> lstRes = new List<Vector2>();
            // Parsing happens only while the cached config text is empty. After one successful
            // read, later calls skip filtering entirely and return whichever list was chosen then,
            // even if the screen size has changed since.
            if (string.IsNullOrEmpty(s_strResolutionList))
            {
                s_strResolutionList = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "RESOLUTIONVALLIST");
                // The screen size is read once per parse and used as an exclusive upper bound for
                // every entry.
                Vector2 screenSize = PcWindowsSetting.GetScreenSize();
                string[] strResListSub = s_strResolutionList.Split(',');
                foreach (string pStrRS in strResListSub)
                {
                    Vector2 tmpRS = GetResolution(pStrRS);
                    // An entry is kept only if it parses and is strictly smaller than the screen
                    // on both axes. With a 1920x1080 screen, "FullScreen,1680*1050,1920*1080"
                    // keeps (-1,-1) and (1680,1050); 1920*1080 is dropped because it is not
                    // strictly smaller. The full-screen marker always passes the size test because
                    // -1 is below any positive screen size.
                    if (tmpRS != Vector2.zero && tmpRS.x < screenSize.x && tmpRS.y < screenSize.y)
                    {
                        lstRes.Add(tmpRS);
                    }
                }
                // If every configured entry was rejected, the built-in list stays in place, so the
                // result is never an empty list from a bad configuration.
                if (lstRes.Count > 0) lst_vResolution = lstRes;
            }
            return lst_vResolution;
        }
    }
    #endregion 分辨率

    #region 保存日报间隔
    /// <summary>
    /// Cached raw text of the auto-save interval. Empty means not read, and the getter parses this
    /// text on every access rather than caching a float.
    /// </summary>
    private static string s_strAutoSaveInterval = "";
    /// <summary>
    /// 保存日报间隔
    /// </summary>
    public static float AUTOSAVEINTERVAL
    {
        get
        {
            if (string.IsNullOrEmpty(s_strAutoSaveInterval))
            {
                s_strAutoSaveInterval = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "AUTOSAVEINTERVAL");
            }
            if (!string.IsNullOrEmpty(s_strAutoSaveInterval))
            {
                // float.Parse uses the current culture and throws on non-numeric text, for example
                // "abc". The setter formats with value.ToString() in the same culture, so a value
                // written and read on one machine round-trips.
                return float.Parse(s_strAutoSaveInterval);
            }
            Debug.LogError(string.Format("[DefaultProperty.AUTOSAVEINTERVAL] failed to get value."));
            // This is reached only when config has no entry. In that case 0 is returned after the
            // error log, and the next access asks config again.
            return 0f;
        }
        set
        {
            s_strAutoSaveInterval = value.ToString();
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "AUTOSAVEINTERVAL", s_strAutoSaveInterval);
        }
    }
    #endregion 保存日报间隔

    #region 是否开启保存日报
    /// <summary>
    /// Cached raw flag text. Only "1" means enabled; the setter writes "1" or "0".
    /// </summary>
    private static string s_strIsOpenAutoSave = "";
    /// <summary>
    /// 是否开启保存日报
    /// </summary>
    public static bool ISOPENAUTOSAVE
    {
        get
        {
            if (string.IsNullOrEmpty(s_strIsOpenAutoSave))
            {
                s_strIsOpenAutoSave = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ISOPENAUTOSAVE");
            }
            // Any other non-empty text, such as "true" or "0", yields false and stays cached
            // without being re-read. Only an empty result sends the next access back to config.
            if (s_strIsOpenAutoSave == "1") return true;
            return false;
        }
        set
        {
            // The cache is stored as text so that getter and setter share one representation, and
            // the persisted form is the same "1"/"0".
            s_strIsOpenAutoSave = value ? "1" : "0";
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "ISOPENAUTOSAVE", s_strIsOpenAutoSave);
        }
    }
    #endregion 是否开启保存日报

    #region 是否忽略层碰撞
    /// <summary>
    /// Same text-flag pattern as the auto-save flag. Init passes this value to
    /// SystemSettings.OpenFurCollision during startup, so changing it later through the setter does
    /// not reapply it by itself.
    /// </summary>
    private static string s_strIgnoreLayerCollision = "";
    /// <summary>
    /// 是否忽略层碰撞
    /// </summary>
    public static bool IGNORELAYERCOLLISION
    {
        get
        {
            if (string.IsNullOrEmpty(s_strIgnoreLayerCollision))
            {
                s_strIgnoreLayerCollision = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "IGNORELAYERCOLLISION");
            }
            // Only the exact text "1" gives true. An unreadable entry yields false.
            if (s_strIgnoreLayerCollision == "1") return true;
            return false;
        }
        set
        {
            s_strIgnoreLayerCollision = value ? "1" : "0";
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "DefaultProperty", "IGNORELAYERCOLLISION", s_strIgnoreLayerCollision);
        }
    }
    #endregion 是否忽略层碰撞

    #region 房间绘制
    /// <summary>
    /// 天棚厚度
    /// </summary>
    private static float s_fLayer_Thickness = -1.0f;
    /// <summary>
    /// This shows the pattern most float defaults follow. A negative cache means "not read".
    /// GetFloatValue writes straight into the cache through its out argument, and after a failed
    /// read the field is forced back to -1 whatever the out argument received, so the next access
    /// retries and logs again. A configured negative value reads successfully, but it still looks
    /// unread, so config is queried on every access.
    /// </summary>
    public static float LAYER_THICKNESS
    {
        get
        {
            if (s_fLayer_Thickness < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "LAYER_THICKNESS", out s_fLayer_Thickness))
            {
                Debug.LogError(string.Format("[DefaultProperty.LAYER_THICKNESS] failed to get value."));
                s_fLayer_Thickness = -1f;
            }
            return s_fLayer_Thickness;
        }
    }

    /// <summary>
    /// 房间最小高度
    /// </summary>
    private static float s_fMin_Brush_Height = -1.0f;
    /// <summary>
    /// Read-only, same lazy float pattern. The value comes straight from config with no conversion
    /// by UNIT_RATIO, so it is in whatever unit the config entry uses.
    /// </summary>
    public static float MIN_BRUSH_HEIGHT
    {
        get
        {
            // A failed read leaves -1. Callers that compare a height against this minimum get -1
            // as the limit while the entry is missing.
            if (s_fMin_Brush_Height < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_BRUSH_HEIGHT", out s_fMin_Brush_Height))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_BRUSH_HEIGHT] failed to get value."));
                s_fMin_Brush_Height = -1f;
            }
            return s_fMin_Brush_Height;
        }
    }
    #endregion 房间绘制

    #region Floor

    private static float s_fMinFloorHeight = -1.0f;
    /// <summary>
    /// SerializeOut writes this value as the document's "FloorHeight" with three decimals, so a
    /// change here changes saved files.
    /// </summary>
    public static float MIN_FLOOR_HEIGHT
    {
        get
        {
            if (s_fMinFloorHeight < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_FLOOR_HEIGHT", out s_fMinFloorHeight))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_FLOOR_HEIGHT] failed to get value."));
                s_fMinFloorHeight = -1f;
            }
            return s_fMinFloorHeight;
        }
    }

    private static float s_fFloorTransparent = -1.0f;
    public static float NORMAL_FLOOR_TRANS
    {
        get
        {
            // The threshold is slightly below zero so that a configured 0 counts as loaded; a
            // plain "< 0f" test would also accept 0, and the small margin does not change that.
            // The failure fallback is 1, not -1. After one failed read the field therefore looks
            // loaded, and the getter returns 1 without asking config again.
            if (s_fFloorTransparent < -0.0001f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "NORMAL_FLOOR_TRANS", out s_fFloorTransparent))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_FLOOR_TRANSPARENT] failed to get value."));
                s_fFloorTransparent = 1f;
            }
            return s_fFloorTransparent;
        }
    }
    private static float s_fPlottingScale = -1.0f;
    /// <summary>
    /// 勾股殿缩放
    /// </summary>
    public static float PLOTTING_SCALE
    {
        get
        {
            // Lazy float with the -1 sentinel. A failed read returns -1 and retries on the next
            // access.
            if (s_fPlottingScale < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "PLOTTING_SCALE", out s_fPlottingScale))
            {
                Debug.LogError(string.Format("[DefaultProperty.PLOTTING_SCALE] failed to get value."));
                s_fPlottingScale = -1f;
            }
            return s_fPlottingScale;
        }
    }
    #endregion

    #region Space

    /// <summary>
    /// 最大天棚高度
    /// </summary>
    private static float s_fMaxFloorHeight = -1.0f;
    /// <summary>
    /// Read-only upper bound with the usual pattern. Nothing here checks it against
    /// MIN_FLOOR_HEIGHT; the two entries are read and cached independently.
    /// </summary>
    public static float MAX_FLOOR_HEIGHT
    {
        get
        {
            if (s_fMaxFloorHeight < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_FLOOR_HEIGHT", out s_fMaxFloorHeight))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_FLOOR_HEIGHT] failed to get value."));
                s_fMaxFloorHeight = -1f;
            }
            return s_fMaxFloorHeight;
        }
    }
    #endregion Space

    #region Wall
    private static float s_fMin_Wall_Length = -1.0f;
    /// <summary>
    /// 最小墙长
    /// </summary>
    public static float MIN_WALL_LENGTH
    {
        get
        {
            // Minimum wall length from config. A missing entry gives -1, so any length comparison
            // against it passes while the entry is absent.
            if (s_fMin_Wall_Length < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WALL_LENGTH", out s_fMin_Wall_Length))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_WALL_LENGTH] failed to get value."));
                s_fMin_Wall_Length = -1f;
            }
            return s_fMin_Wall_Length;
        }
    }
    private static float s_fMin_Wall_Thickness = -1.0f;
    /// <summary>
    /// 最小墙厚
    /// </summary>
    public static float MIN_WALL_THICKNESS
    {
        get
        {
            // Lower thickness bound. It pairs with MAX_WALL_THICKNESS, but the two are read
            // independently, and neither getter enforces min ≤ max.
            if (s_fMin_Wall_Thickness < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WALL_THICKNESS", out s_fMin_Wall_Thickness))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_WALL_THICKNESS] failed to get value."));
                s_fMin_Wall_Thickness = -1f;
            }
            return s_fMin_Wall_Thickness;
        }
    }

    private static float s_fMax_Wall_Thickness = -1.0f;
    /// <summary>
    /// 最大墙厚
    /// </summary>
    public static float MAX_WALL_THICKNESS
    {
        get
        {
            // Upper thickness bound. The same retry-on-failure behaviour applies: -1 is returned
            // and config is asked again next time.
            if (s_fMax_Wall_Thickness < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_WALL_THICKNESS", out s_fMax_Wall_Thickness))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WALL_THICKNESS] failed to get value."));
                s_fMax_Wall_Thickness = -1f;
            }
            return s_fMax_Wall_Thickness;
        }
    }

    /// <summary>
    /// 墙厚
    /// </summary>
    private static float s_fWallThickness = -1.0f;
    public static float WALL_THICKNESS
    {
        get
        {
            // The default thickness. SerializeOut writes it as "WallThickness" with format "f3",
            // so 0.24 is saved as "0.240".
            if (s_fWallThickness < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "WALL_THICKNESS", out s_fWallThickness))
            {
                Debug.LogError(string.Format("[DefaultProperty.WALL_THICKNESS] failed to get value."));
                s_fWallThickness = -1f;
            }
            return s_fWallThickness;
        }
    }
    /// <summary>
    /// 最小墙高
    /// </summary>
    private static float s_fMin_Wall_Height = -1.0f;
    public static float MIN_WALL_HEIGHT
    {
        get
        {
            // Minimum wall height. A configured value of exactly 0 counts as loaded, because only
            // negative values trigger a read.
            if (s_fMin_Wall_Height < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WALL_HEIGHT", out s_fMin_Wall_Height))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_WALL_HEIGHT] failed to get value."));
                s_fMin_Wall_Height = -1f;
            }
            return s_fMin_Wall_Height;
        }
    }
   
    /// <summary>
    /// 特殊墙高
    /// </summary>
    private static float s_fSpecial_Wall_Height = -1.0f;
    public static float SPECIAL_WALL_HEIGHT
    {
        get
        {
            // Read-only lazy float for the special wall height. A failed read logs under its own
            // key and returns -1.
            if (s_fSpecial_Wall_Height < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "SPECIAL_WALL_HEIGHT", out s_fSpecial_Wall_Height))
            {
                Debug.LogError(string.Format("[DefaultProperty.SPECIAL_WALL_HEIGHT] failed to get value."));
                s_fSpecial_Wall_Height = -1f;
            }
            return s_fSpecial_Wall_Height;
        }
    }
    #endregion Wall

    #region Light
    /// <summary>
    /// 默认点光源范围
    /// </summary>
    private static float s_fDefault_Point_Light_Range = -1.0f;
    public static float DEFAULT_POINT_LIGHT_RANGE
    {
        get
        {
            // Default range for new point lights. A configured value of 0 or more is cached after
            // the first successful read.
            if (s_fDefault_Point_Light_Range < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_POINT_LIGHT_RANGE", out s_fDefault_Point_Light_Range))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_POINT_LIGHT_RANGE] failed to get value."));
                s_fDefault_Point_Light_Range = -1f;
            }
            return s_fDefault_Point_Light_Range;
        }
    }
    /// <summary>
    /// 默认聚光灯范围
    /// </summary>
    private static float s_fDefault_Spot_Light_Range = -1.0f;
    public static float DEFAULT_SPOT_LIGHT_RANGE
    {
        get
        {
            // Default range for new spot lights, cached the same way as the point-light range but
            // under its own key.
            if (s_fDefault_Spot_Light_Range < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_SPOT_LIGHT_RANGE", out s_fDefault_Spot_Light_Range))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_SPOT_LIGHT_RANGE] failed to get value."));
                s_fDefault_Spot_Light_Range = -1f;
            }
            return s_fDefault_Spot_Light_Range;
        }
    }
    /// <summary>
    /// 灯光范围最小值
    /// </summary>
    private static float s_fMin_Light_Range = -1.0f;
    public static float MIN_LIGHT_RANGE
    {
        get
        {
            // Lower limit shared by the light-range settings. It is read independently of
            // MAX_LIGHT_RANGE, so a config with min above max is returned as is.
            if (s_fMin_Light_Range < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_RANGE", out s_fMin_Light_Range))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_LIGHT_RANGE] failed to get value."));
                s_fMin_Light_Range = -1f;
            }
            return s_fMin_Light_Range;
        }
    }
    /// <summary>
    /// 灯光范围最大值
    /// </summary>
    private static float s_fMax_Light_Range = -1.0f;
    public static float MAX_LIGHT_RANGE
    {
        get
        {
            // Upper light-range limit. While the config entry is missing, every access logs an
            // error and returns -1.
            if (s_fMax_Light_Range < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_RANGE", out s_fMax_Light_Range))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_LIGHT_RANGE] failed to get value."));
                s_fMax_Light_Range = -1f;
            }
            return s_fMax_Light_Range;
        }
    }

    /// <summary>
    /// 默认点光源强度
    /// </summary>
    private static float s_fDefault_Point_Light_Intensity = -1.0f;
    public static float DEFAULT_POINT_LIGHT_INTENSITY
    {
        get
        {
            // Default point-light intensity. Values are passed through unchanged; no scaling by
            // unit is applied here.
            if (s_fDefault_Point_Light_Intensity < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_POINT_LIGHT_INTENSITY", out s_fDefault_Point_Light_Intensity))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_POINT_LIGHT_INTENSITY] failed to get value."));
                s_fDefault_Point_Light_Intensity = -1f;
            }
            return s_fDefault_Point_Light_Intensity;
        }
    }
    /// <summary>
    /// 默认聚光灯强度
    /// </summary>
    private static float s_fDefault_Spot_Light_Intensity = -1.0f;
    public static float DEFAULT_SPOT_LIGHT_INTENSITY
    {
        get
        {
            // Default spot-light intensity, using the same negative-sentinel cache as the other
            // float defaults.
            if (s_fDefault_Spot_Light_Intensity < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_SPOT_LIGHT_INTENSITY", out s_fDefault_Spot_Light_Intensity))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_SPOT_LIGHT_INTENSITY] failed to get value."));
                s_fDefault_Spot_Light_Intensity = -1f;
            }
            return s_fDefault_Spot_Light_Intensity;
        }
    }
    /// <summary>
    /// 默认面光源强度
    /// </summary>
    private static float s_fDefault_Area_Light_Intensity = -1.0f;
    public static float DEFAULT_AREA_LIGHT_INTENSITY
    {
        get
        {
            // Default area-light intensity. A read failure resets the cache to -1 so that later
            // accesses retry.
            if (s_fDefault_Area_Light_Intensity < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_AREA_LIGHT_INTENSITY", out s_fDefault_Area_Light_Intensity))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_AREA_LIGHT_INTENSITY] failed to get value."));
                s_fDefault_Area_Light_Intensity = -1f;
            }
            return s_fDefault_Area_Light_Intensity;
        }
    }
    /// <summary>
    /// 灯光强度最小值
    /// </summary>
    private static float s_fMin_Light_Intensity = -1.0f;
    public static float MIN_LIGHT_INTENSITY
    {
        get
        {
            // Lower intensity limit. It is paired with MAX_LIGHT_INTENSITY, but no relation
            // between the two is enforced here.
            if (s_fMin_Light_Intensity < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_INTENSITY", out s_fMin_Light_Intensity))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_LIGHT_INTENSITY] failed to get value."));
                s_fMin_Light_Intensity = -1f;
            }
            return s_fMin_Light_Intensity;
        }
    }
    /// <summary>
    /// 灯光强度最大值
    /// </summary>
    private static float s_fMax_Light_Intensity = -1.0f;
    public static float MAX_LIGHT_INTENSITY
    {
        get
        {
            // Upper intensity limit. A configured negative number is returned but re-read on each
            // access, because it still looks unread.
            if (s_fMax_Light_Intensity < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_INTENSITY", out s_fMax_Light_Intensity))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_LIGHT_INTENSITY] failed to get value."));
                s_fMax_Light_Intensity = -1f;
            }
            return s_fMax_Light_Intensity;
        }
    }
    /// <summary>
    ///  默认聚光灯锥角
    /// </summary>
    private static float s_fDefault_Spot_Light_SportAngle = -1.0f;
    public static float DEFAULT_SPOT_LIGHT_SPOTANGLE
    {
        get
        {
            // Default spot cone angle from config. The value is used as stored, with no conversion
            // between degrees and radians here.
            if (s_fDefault_Spot_Light_SportAngle < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAULT_SPOT_LIGHT_SPOTANGLE", out s_fDefault_Spot_Light_SportAngle))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_SPOT_LIGHT_SPOTANGLE] failed to get value."));
                s_fDefault_Spot_Light_SportAngle = -1f;
            }
            return s_fDefault_Spot_Light_SportAngle;
        }
    }
    /// <summary>
    /// 灯光锥角最小值
    /// </summary>
    private static float s_fMin_Light_SpotAngle = -1.0f;
    public static float MIN_LIGHT_SPOTANGLE
    {
        get
        {
            // Lower cone-angle limit, lazily read and cached once it is non-negative.
            if (s_fMin_Light_SpotAngle < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_SPOTANGLE", out s_fMin_Light_SpotAngle))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_LIGHT_SPOTANGLE] failed to get value."));
                s_fMin_Light_SpotAngle = -1f;
            }
            return s_fMin_Light_SpotAngle;
        }
    }
    /// <summary>
    /// 灯光锥角最大值
    /// </summary>
    private static float s_fMax_Light_SpotAngle = -1.0f;
    public static float MAX_LIGHT_SPOTANGLE
    {
        get
        {
            // Upper cone-angle limit. It has the same failure behaviour as the other limits: an
            // error log and -1.
            if (s_fMax_Light_SpotAngle < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_SPOTANGLE", out s_fMax_Light_SpotAngle))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_LIGHT_SPOTANGLE] failed to get value."));
                s_fMax_Light_SpotAngle = -1f;
            }
            return s_fMax_Light_SpotAngle;
        }
    }
    /// <summary>
    ///  默认面光灯宽
    /// </summary>
    private static float s_fDefault_Area_Light_Width = -1.0f;
    public static float DEFAUTL_AREA_LIGHT_WIDTH
    {
        get
        {
            // Default area-light width. The property name and its config key share the same
            // spelling, so both must change together if one is renamed.
            if (s_fDefault_Area_Light_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAUTL_AREA_LIGHT_WIDTH", out s_fDefault_Area_Light_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAUTL_AREA_LIGHT_WIDTH] failed to get value."));
                s_fDefault_Area_Light_Width = -1f;
            }
            return s_fDefault_Area_Light_Width;
        }
    }
    /// <summary>
    /// 面光灯宽最小值
    /// </summary>
    private static float s_fMin_Light_Width = -1.0f;
    public static float MIN_LIGHT_WIDTH
    {
        get
        {
            // Lower width limit for area lights, read and cached independently of the default
            // width.
            if (s_fMin_Light_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_WIDTH", out s_fMin_Light_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_LIGHT_WIDTH] failed to get value."));
                s_fMin_Light_Width = -1f;
            }
            return s_fMin_Light_Width;
        }
    }
    /// <summary>
    /// 面光灯宽最大值
    /// </summary>
    private static float s_fMax_Light_Width = -1.0f;
    public static float MAX_LIGHT_WIDTH
    {
        get
        {
            // Upper width limit for area lights. A missing entry yields -1 on every access.
            if (s_fMax_Light_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_WIDTH", out s_fMax_Light_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_LIGHT_WIDTH] failed to get value."));
                s_fMax_Light_Width = -1f;
            }
            return s_fMax_Light_Width;
        }
    }
    /// <summary>
    /// 默认面光灯高
    /// </summary>
    private static float s_fDefault_Area_Light_Heith = -1.0f;
    public static float DEFAUTL_AREA_LIGHT_HEITH
    {
        get
        {
            // Default area-light height. As with the width, the config key is spelled exactly like
            // the property name.
            if (s_fDefault_Area_Light_Heith < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "DEFAUTL_AREA_LIGHT_HEITH", out s_fDefault_Area_Light_Heith))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAUTL_AREA_LIGHT_HEITH] failed to get value."));
                s_fDefault_Area_Light_Heith = -1f;
            }
            return s_fDefault_Area_Light_Heith;
        }
    }
    /// <summary>
    /// 面光灯高最小值
    /// </summary>
    private static float s_fMin_Light_Height = -1.0f;
    public static float MIN_LIGHT_HEIGHT
    {
        get
        {
            // Lower height limit for area lights, with the usual lazy float pattern.
            if (s_fMin_Light_Height < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_LIGHT_HEIGHT", out s_fMin_Light_Height))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_LIGHT_HEIGHT] failed to get value."));
                s_fMin_Light_Height = -1f;
            }
            return s_fMin_Light_Height;
        }
    }
    /// <summary>
    /// 面光灯高最大值
    /// </summary>
    private static float s_fMax_Light_Height = -1.0f;
    public static float MAX_LIGHT_HEIGHT
    {
        get
        {
            // Upper height limit for area lights. After a failed read it retries on every access,
            // logging each time.
            if (s_fMax_Light_Height < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_LIGHT_HEIGHT", out s_fMax_Light_Height))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_LIGHT_HEIGHT] failed to get value."));
                s_fMax_Light_Height = -1f;
            }
            return s_fMax_Light_Height;
        }
    }
    #endregion

    #region Preview

    /// <summary>
    /// 一米等于多少像素
    /// </summary>
    private static float s_fPixel_Per_Meter = -1.0f;
    public static float PIXEL_PER_METER
    {
        get
        {
            // Scale factor from config for the preview. It is cached after the first non-negative
            // read and returned as -1 while the entry is missing.
            if (s_fPixel_Per_Meter < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "PIXEL_PER_METER", out s_fPixel_Per_Meter))
            {
                Debug.LogError(string.Format("[DefaultProperty.PIXEL_PER_METER] failed to get value."));
                s_fPixel_Per_Meter = -1f;
            }
            return s_fPixel_Per_Meter;
        }
    }
    /// <summary>
    /// The initial value doubles as the failure fallback, so both places must hold the same four
    /// bytes if the default is changed.
    /// </summary>
    private static Color32 DefaultLightColor = new Color32((byte)250, (byte)250, (byte)210, (byte)255);
    public static Color32 DEFAULT_LIGHT_COLOR
    {
        get
        {
            // No cache check is made here. GetColor32 is called on every access and overwrites the
            // field through its out argument, so each read of a missing entry logs an error and
            // restores the fallback colour.
            if (!Sington<ConfigFileMgr>.Instance().GetColor32("DefaultProperty", "DefaultProperty", "DEFAULT_LIGHT_COLOR", out DefaultLightColor))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_LIGHT_COLOR] failed to get value."));
                DefaultLightColor = new Color32((byte)250, (byte)250, (byte)210, (byte)255);
            }
            return DefaultLightColor;
        }
    }
    #endregion Preview

    #region Material
    /// <summary>
    /// 透明材质
    /// </summary>
    private static Material s_DefaultTransparentMaterial = null;
    /// <summary>
    /// Two-level cache: the config path and the loaded material. The path is read once it is
    /// non-empty. Resources.Load returns null when no asset exists at that path, so with a wrong
    /// path every access repeats the load and returns null.
    /// </summary>
    private static string s_strDefaultTransparentMaterial = null;
    public static Material TRANS_MATERIAL
    {
        get
        {
            // A loaded material short-circuits everything, so later config changes to the path
            // have no effect in this process.
            if (s_DefaultTransparentMaterial != null) return s_DefaultTransparentMaterial;
            if (string.IsNullOrEmpty(s_strDefaultTransparentMaterial))
            {
                s_strDefaultTransparentMaterial = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "TRANS_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_strDefaultTransparentMaterial))
                s_DefaultTransparentMaterial = Resources.Load<Material>(s_strDefaultTransparentMaterial);
            return s_DefaultTransparentMaterial;
        }
    }

    /// <summary>
    /// 全透明材质
    /// </summary>
    private static Material s_FullTransparentMaterial = null;
    private static string s_strFullTransparentMaterial = null;
    /// <summary>
    /// Same two-level cache as TRANS_MATERIAL, using its own config key.
    /// </summary>
    public static Material FULL_TRANS_MATERIAL
    {
        get
        {
            if (s_FullTransparentMaterial != null) return s_FullTransparentMaterial;
            if (string.IsNullOrEmpty(s_strFullTransparentMaterial))
            {
                s_strFullTransparentMaterial = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "FULL_TRANS_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_strFullTransparentMaterial))
                s_FullTransparentMaterial = Resources.Load<Material>(s_strFullTransparentMaterial);
            return s_FullTransparentMaterial;
        }
    }

    /// <summary>
    /// 贴图预览贴图时使用的遮罩材质
    /// </summary>
    private static EmMaterial s_BspCoverMaterial = null;
    /// <summary>
    /// The resource path is fixed in code rather than read from config. The wrapper is built once
    /// and cached even if Resources.Load found nothing, because the null check is on the wrapper
    /// and not on the material inside it.
    /// </summary>
    public static EmMaterial BSP_COVER_MATEIRAL
    {
        get
        {
            if (s_BspCoverMaterial == null)
            {
                s_BspCoverMaterial = new EmMaterial(
                Resources.Load<Material>("Materials/BspCover"),
                "",
                "BspCover",
                ""
                );
            }
            return s_BspCoverMaterial;
        }
    }
    /// <summary>
    /// 光源材质
    /// </summary>
    private static Material s_DefaultMaterial = null;
    private static string s_strDefaultMaterial = null;
    /// <summary>
    /// Same path-then-material cache. A null material keeps the getter retrying the load on each
    /// access.
    /// </summary>
    public static Material LIGHT_MATERIAL
    {
        get
        {
            if (s_DefaultMaterial != null) return s_DefaultMaterial;
            if (string.IsNullOrEmpty(s_strDefaultMaterial))
            {
                s_strDefaultMaterial = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "LIGHT_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_strDefaultMaterial))
                s_DefaultMaterial = Resources.Load<Material>(s_strDefaultMaterial);
            return s_DefaultMaterial;
        }
    }

    private static EmMaterial s_DefaultFloorMaterial = null;
    private static string s_DefaultFloorName = null;
    /// <summary>
    /// Wraps the loaded material in an EmMaterial and passes the config name a second time as a
    /// constructor argument. Once built, the wrapper is cached even if the material inside is null.
    /// GetMaterial and SerializeOut both read this property, which triggers its lazy load.
    /// </summary>
    public static EmMaterial FLOOR_MATERIAL
    {
        get
        {
            if (s_DefaultFloorMaterial != null) return s_DefaultFloorMaterial;
            if (string.IsNullOrEmpty(s_DefaultFloorName))
            {
                s_DefaultFloorName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "FLOOR_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_DefaultFloorName))
            {
                // The wrapper is constructed only when a name is configured. Without one this
                // property returns null, and callers such as GetMaterial dereference its Name.
                s_DefaultFloorMaterial = new EmMaterial(
                Resources.Load<Material>(s_DefaultFloorName), 
                "",
                s_DefaultFloorName,
                "None"
                );
            }
            return s_DefaultFloorMaterial;
        }
    }

    private static string s_DefaultDropCeilingName = null;
    private static EmMaterial s_DefaultDropCeilingMaterial = null;
    /// <summary>
    /// Same lazy EmMaterial pattern as FLOOR_MATERIAL. SerializeOut writes this material under the
    /// XML element "AreaMaterial".
    /// </summary>
    public static EmMaterial DROPCEILING_MATERIAL
    {
        get
        {
            if (s_DefaultDropCeilingMaterial != null) return s_DefaultDropCeilingMaterial;
            if (string.IsNullOrEmpty(s_DefaultDropCeilingName))
            {
                s_DefaultDropCeilingName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DROPCEILING_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_DefaultDropCeilingName)) {
                s_DefaultDropCeilingMaterial = new EmMaterial(
                Resources.Load<Material>(s_DefaultDropCeilingName),
                "",
                s_DefaultDropCeilingName,
                "None"
                );
            }
            return s_DefaultDropCeilingMaterial;
        }
    }

    private static EmMaterial s_DefaultCeilingMaterial = null; 
    private static string s_DefaultCeilingName = null;
    /// <summary>
    /// Ceiling default material, cached as a wrapper after the first time a non-empty name is read.
    /// </summary>
    public static EmMaterial CEILING_MATERIAL
    {
        get
        {
            if (s_DefaultCeilingMaterial != null) return s_DefaultCeilingMaterial;
            if (string.IsNullOrEmpty(s_DefaultCeilingName))
            {
                s_DefaultCeilingName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "CEILING_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_DefaultCeilingName))
            {
                s_DefaultCeilingMaterial = new EmMaterial(
                Resources.Load<Material>(s_DefaultCeilingName),
                "",
                s_DefaultCeilingName,
                "None"
                );
            }
            return s_DefaultCeilingMaterial;
        }
    }

    private static EmMaterial s_DefaultWallMaterial = null;
    private static string s_DefaultWallName = null;
    /// <summary>
    /// Wall default material. GetMaterial checks it third, after floor and ceiling, so an earlier
    /// name that also ends with the requested text wins.
    /// </summary>
    public static EmMaterial WALL_MATERIAL
    {
        get
        {
            if (s_DefaultWallMaterial != null) return s_DefaultWallMaterial;
            if (string.IsNullOrEmpty(s_DefaultWallName))
            {
                s_DefaultWallName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "WALL_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_DefaultWallName))
            {
                s_DefaultWallMaterial = new EmMaterial(
                Resources.Load<Material>(s_DefaultWallName),
                "",
                s_DefaultWallName,
                "None"
                );
            }
            return s_DefaultWallMaterial;
        }
    }

    private static EmMaterial s_DefaultGapMaterial = null;
    private static string s_DefaultGapName = null;
    /// <summary>
    /// Gap default material, using the same lazy wrapper cache. It is not consulted by GetMaterial
    /// or GetDefaultMaterial.
    /// </summary>
    public static EmMaterial GAP_MATERIAL
    {
        get
        {
            if (s_DefaultGapMaterial != null) return s_DefaultGapMaterial;
            if (string.IsNullOrEmpty(s_DefaultGapName))
            {
                s_DefaultGapName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "GAP_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_DefaultGapName))
            {
                s_DefaultGapMaterial = new EmMaterial(
                Resources.Load<Material>(s_DefaultGapName),
                "",
                s_DefaultGapName,
                "None"
                );
            }
            return s_DefaultGapMaterial;
        }
    }

    /// <summary>
    /// 拖拽预览Mesh材质
    /// </summary>
    private static Material s_DefaultDragUIMaterial = null;
    private static string s_DefaultDragUIName = null;
    /// <summary>
    /// Material for the drag preview mesh. A failed load keeps returning null and retries on every
    /// access.
    /// </summary>
    public static Material DRAGUI_MATERIAL
    {
        get
        {
            if (s_DefaultDragUIMaterial != null) return s_DefaultDragUIMaterial;
            if (string.IsNullOrEmpty(s_DefaultDragUIName))
            {
                s_DefaultDragUIName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DRAGUI_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_DefaultDragUIName))
                s_DefaultDragUIMaterial = Resources.Load<Material>(s_DefaultDragUIName);
            return s_DefaultDragUIMaterial;
        }
    }

    private static Material s_ScreenShotMaterial = null;
    private static string s_ScreenShotName = null;
    /// <summary>
    /// Screenshot material, using the same path-then-material cache. The path is read from config
    /// only while it is empty.
    /// </summary>
    public static Material SCREENSHOT_MATERIAL
    {
        get
        {
            if (s_ScreenShotMaterial != null) return s_ScreenShotMaterial;
            if (string.IsNullOrEmpty(s_ScreenShotName))
            {
                s_ScreenShotName = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SCREENSHOT_MATERIAL");
            }
            if (!string.IsNullOrEmpty(s_ScreenShotName))
                s_ScreenShotMaterial = Resources.Load<Material>(s_ScreenShotName);
            return s_ScreenShotMaterial;
        }
    }

    #endregion Material

    #region Texture
    /// <summary>
    /// This begins the texture block. Each texture uses the material pattern: the config path is
    /// cached once it is non-empty, and the texture once Resources.Load returns it. Init reads most
    /// of these in one go, which performs every load at startup.
    /// </summary>
    private static Texture2D s_NormalSingelDoorTex = null;
    private static string s_strNormalSingelDoorTex = null;
    public static Texture2D NORMAL_SINGLE_DOOR_TEXTURE
    {
        get
        {
            // A texture that is already loaded is returned directly. Replacing it at runtime means
            // clearing this field; changing config alone does nothing.
            if (null != s_NormalSingelDoorTex) return s_NormalSingelDoorTex;
            if (string.IsNullOrEmpty(s_strNormalSingelDoorTex))
            {
                s_strNormalSingelDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_SINGLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalSingelDoorTex))
            {
                s_NormalSingelDoorTex = Resources.Load<Texture2D>(s_strNormalSingelDoorTex);
            }
            return s_NormalSingelDoorTex;
        }
    }
    private static Texture2D s_HoverSingleDoorTex = null;
    /// <summary>
    /// This path starts non-empty, so the config key HOVER_SINGLE_DOOR_TEXTURE is never consulted.
    /// The texture always comes from this built-in resource path unless the field is cleared.
    /// </summary>
    private static string s_strHoverSingleDoorTex = ("Textures/UI/img_door_hover");
    public static Texture2D HOVER_SINGLE_DOOR_TEXTURE
    {
        get
        {
            if (s_HoverSingleDoorTex != null) return s_HoverSingleDoorTex;
            if (string.IsNullOrEmpty(s_strHoverSingleDoorTex))
            {
                s_strHoverSingleDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_SINGLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverSingleDoorTex))
            {
                s_HoverSingleDoorTex = Resources.Load<Texture2D>(s_strHoverSingleDoorTex);
            }
            return s_HoverSingleDoorTex;
        }
    }
    private static Texture2D s_SelectedSingleDoorTex = null;
    private static string s_strSelectedSingleDoorTex = null;
    public static Texture2D SELECTED_SINGLE_DOOR_TEXTURE
    {
        get
        {
            // Selected-state door texture, read from config like most entries in this block.
            if (s_SelectedSingleDoorTex != null) return s_SelectedSingleDoorTex;
            if (string.IsNullOrEmpty(s_strSelectedSingleDoorTex))
            {
                s_strSelectedSingleDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_SINGLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strSelectedSingleDoorTex))
            {
                s_SelectedSingleDoorTex = Resources.Load<Texture2D>(s_strSelectedSingleDoorTex);
            }
            return s_SelectedSingleDoorTex;
        }
    }
    private static Texture2D s_ErrorSingelDoorTex = null;
    private static string s_strErrorSingelDoorTex = null;
    public static Texture2D ERROR_SINGLE_DOOR_TEXTURE
    {
        get
        {
            if (null != s_ErrorSingelDoorTex) return s_ErrorSingelDoorTex;
            if (string.IsNullOrEmpty(s_strErrorSingelDoorTex))
            {
                s_strErrorSingelDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_SINGLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorSingelDoorTex))
            {
                s_ErrorSingelDoorTex = Resources.Load<Texture2D>(s_strErrorSingelDoorTex);
            }
            return s_ErrorSingelDoorTex;
        }
    }
    private static Texture2D s_NormalDoubleDoorTex = null;
    private static string s_strNormalDoubleDoorTex = null;
    public static Texture2D NORMAL_DOUBLE_DOOR_TEXTURE
    {
        get
        {
            // The double-door textures repeat the single-door set (normal, hover, selected,
            // error), each with its own config key and cache fields.
            if (null != s_NormalDoubleDoorTex) return s_NormalDoubleDoorTex;
            if (string.IsNullOrEmpty(s_strNormalDoubleDoorTex))
            {
                s_strNormalDoubleDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_DOUBLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalDoubleDoorTex))
            {
                s_NormalDoubleDoorTex = Resources.Load<Texture2D>(s_strNormalDoubleDoorTex);
            }
            return s_NormalDoubleDoorTex;
        }
    }
    private static Texture2D s_HoverDoubleDoorTex = null;
    private static string s_strHoverDoubleDoorTex = null;
    public static Texture2D HOVER_DOUBLE_DOOR_TEXTURE
    {
        get
        {
            if (s_HoverDoubleDoorTex != null) return s_HoverDoubleDoorTex;
            if (string.IsNullOrEmpty(s_strHoverDoubleDoorTex))
            {
                s_strHoverDoubleDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_DOUBLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverDoubleDoorTex))
            {
                s_HoverDoubleDoorTex = Resources.Load<Texture2D>(s_strHoverDoubleDoorTex);
            }
            return s_HoverDoubleDoorTex;
        }
    }
    private static Texture2D s_SelectedDoubleDoorTex = null;
    private static string s_strSelectedDoubleDoorTex = null;
    public static Texture2D SELECTED_DOUBLE_DOOR_TEXTURE
    {
        get
        {
            if (s_SelectedDoubleDoorTex != null) return s_SelectedDoubleDoorTex;
            if (string.IsNullOrEmpty(s_strSelectedDoubleDoorTex))
            {
                s_strSelectedDoubleDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_DOUBLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strSelectedDoubleDoorTex))
            {
                s_SelectedDoubleDoorTex = Resources.Load<Texture2D>(s_strSelectedDoubleDoorTex);
            }
            return s_SelectedDoubleDoorTex;
        }
    }
    private static Texture2D s_ErrorDoubleDoorTex = null;
    private static string s_strErrorDoubleDoorTex = null;
    public static Texture2D ERROR_DOUBLE_DOOR_TEXTURE
    {
        get
        {
            if (null != s_ErrorDoubleDoorTex) return s_ErrorDoubleDoorTex;
            if (string.IsNullOrEmpty(s_strErrorDoubleDoorTex))
            {
                s_strErrorDoubleDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_DOUBLE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorDoubleDoorTex))
            {
                s_ErrorDoubleDoorTex = Resources.Load<Texture2D>(s_strErrorDoubleDoorTex);
            }
            return s_ErrorDoubleDoorTex;
        }
    }
    private static Texture2D s_NormalMoveDoorTex = null;
    private static string s_strNormalMoveDoorTex = null;
    public static Texture2D NORMAL_MOVE_DOOR_TEXTURE
    {
        get
        {
            // The sliding-door set follows the same four states and the same lazy loading.
            if (null != s_NormalMoveDoorTex) return s_NormalMoveDoorTex;
            if (string.IsNullOrEmpty(s_strNormalMoveDoorTex))
            {
                s_strNormalMoveDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_MOVE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalMoveDoorTex))
            {
                s_NormalMoveDoorTex = Resources.Load<Texture2D>(s_strNormalMoveDoorTex);
            }
            return s_NormalMoveDoorTex;
        }
    }
    private static Texture2D s_HoverMoveDoorTex = null;
    private static string s_strHoverMoveDoorTex = null;
    public static Texture2D HOVER_MOVE_DOOR_TEXTURE
    {
        get
        {
            if (s_HoverMoveDoorTex != null) return s_HoverMoveDoorTex;
            if (string.IsNullOrEmpty(s_strHoverMoveDoorTex))
            {
                s_strHoverMoveDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_MOVE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverMoveDoorTex))
            {
                s_HoverMoveDoorTex = Resources.Load<Texture2D>(s_strHoverMoveDoorTex);
            }
            return s_HoverMoveDoorTex;
        }
    }
    private static Texture2D s_SelectedMoveDoorTex = null;
    private static string s_strSelectedMoveDoorTex = null;
    public static Texture2D SELECTED_MOVE_DOOR_TEXTURE
    {
        get
        {
            if (s_SelectedMoveDoorTex != null) return s_SelectedMoveDoorTex;
            if (string.IsNullOrEmpty(s_strSelectedMoveDoorTex))
            {
                s_strSelectedMoveDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_MOVE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strSelectedMoveDoorTex))
            {
                s_SelectedMoveDoorTex = Resources.Load<Texture2D>(s_strSelectedMoveDoorTex);
            }
            return s_SelectedMoveDoorTex;
        }
    }
    private static Texture2D s_ErrorMoveDoorTex = null;
    private static string s_strErrorMoveDoorTex = null;
    public static Texture2D ERROR_MOVE_DOOR_TEXTURE
    {
        get
        {
            if (null != s_ErrorMoveDoorTex) return s_ErrorMoveDoorTex;
            if (string.IsNullOrEmpty(s_strErrorMoveDoorTex))
            {
                s_strErrorMoveDoorTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_MOVE_DOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorMoveDoorTex))
            {
                s_ErrorMoveDoorTex = Resources.Load<Texture2D>(s_strErrorMoveDoorTex);
            }
            return s_ErrorMoveDoorTex;
        }
    }
    private static Texture2D s_NormalWindowTex = null;
    private static string s_strNormalWindowTex = null;
    public static Texture2D NORMAL_WINDOW_TEXTURE
    {
        get
        {
            // The window texture set. Its selected state differs from the others in this set.
            if (null != s_NormalWindowTex) return s_NormalWindowTex;
            if (string.IsNullOrEmpty(s_strNormalWindowTex))
            {
                s_strNormalWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalWindowTex))
            {
                s_NormalWindowTex = Resources.Load<Texture2D>(s_strNormalWindowTex);
            }
            return s_NormalWindowTex;
        }
    }
    private static Texture2D s_HoverWindowTex = null;
    private static string s_strHoverWindowTex = null;
    public static Texture2D HOVER_WINDOW_TEXTURE
    {
        get
        {
            if (s_HoverWindowTex != null) return s_HoverWindowTex;
            if (string.IsNullOrEmpty(s_strHoverWindowTex))
            {
                s_strHoverWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverWindowTex))
            {
                s_HoverWindowTex = Resources.Load<Texture2D>(s_strHoverWindowTex);
            }
            return s_HoverWindowTex;
        }
    }
    private static Texture2D s_SelectedWindowTex = null;
    /// <summary>
    /// As with the hover single-door path, this field starts with a built-in path, so
    /// SELECTED_WINDOW_TEXTURE from config is not read while the field stays non-empty.
    /// </summary>
    private static string s_strSelectedWindowTex = ("Textures/UI/img_window_selected");
    public static Texture2D SELECTED_WINDOW_TEXTURE
    {
        get
        {
            if (s_SelectedWindowTex != null) return s_SelectedWindowTex;
            if (string.IsNullOrEmpty(s_strSelectedWindowTex))
            {
                s_strSelectedWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strSelectedWindowTex))
            {
                s_SelectedWindowTex = Resources.Load<Texture2D>(s_strSelectedWindowTex);
            }
            return s_SelectedWindowTex;
        }
    }

    private static Texture2D s_flootTexture = null;
    private static string s_strflootTexture = null;
    /// <summary>
    /// Floor texture, loaded lazily from its config path. Init does not preload it.
    /// </summary>
    public static Texture2D FLOOR_TEXTURE
    {
        get
        {
            if (s_flootTexture != null) return s_flootTexture;
            if (string.IsNullOrEmpty(s_strflootTexture))
            {
                s_strflootTexture = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "FLOOR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strflootTexture))
            {
                s_flootTexture = Resources.Load<Texture2D>(s_strflootTexture);
            }
            return s_flootTexture;
        }
    }


    private static Texture2D s_ErrorWindowTex = null;
    private static string s_strErrorWindowTex = null;
    public static Texture2D ERROR_WINDOW_TEXTURE
    {
        get
        {
            if (null != s_ErrorWindowTex) return s_ErrorWindowTex;
            if (string.IsNullOrEmpty(s_strErrorWindowTex))
            {
                s_strErrorWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorWindowTex))
            {
                s_ErrorWindowTex = Resources.Load<Texture2D>(s_strErrorWindowTex);
            }
            return s_ErrorWindowTex;
        }
    }
    private static Texture2D s_NormalBayWindowTex = null;
    private static string s_strNormalBayWindowTex = null;
    public static Texture2D NORMAL_BAY_WINDOW_TEXTURE
    {
        get
        {
            // Bay-window textures repeat the four-state pattern.
            if (null != s_NormalBayWindowTex) return s_NormalBayWindowTex;
            if (string.IsNullOrEmpty(s_strNormalBayWindowTex))
            {
                s_strNormalBayWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_BAY_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalBayWindowTex))
            {
                s_NormalBayWindowTex = Resources.Load<Texture2D>(s_strNormalBayWindowTex);
            }
            return s_NormalBayWindowTex;
        }
    }
    private static Texture2D s_HoverBayWindowTex = null;
    private static string s_strHoverBayWindowTex = null;
    public static Texture2D HOVER_BAY_WINDOW_TEXTURE
    {
        get
        {
            if (s_HoverBayWindowTex != null) return s_HoverBayWindowTex;
            if (string.IsNullOrEmpty(s_strHoverBayWindowTex))
            {
                s_strHoverBayWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_BAY_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverBayWindowTex))
            {
                s_HoverBayWindowTex = Resources.Load<Texture2D>(s_strHoverBayWindowTex);
            }
            return s_HoverBayWindowTex;
        }
    }
    private static Texture2D s_SelectedBayWindowTex = null;
    private static string s_strSelectedBayWindowTex = null;
    public static Texture2D SELECTED_BAY_WINDOW_TEXTURE
    {
        get
        {
            if (s_SelectedBayWindowTex != null) return s_SelectedBayWindowTex;
            if (string.IsNullOrEmpty(s_strSelectedBayWindowTex))
            {
                s_strSelectedBayWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_BAY_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strSelectedBayWindowTex))
            {
                s_SelectedBayWindowTex = Resources.Load<Texture2D>(s_strSelectedBayWindowTex);
            }
            return s_SelectedBayWindowTex;
        }
    }
    private static Texture2D s_ErrorBayWindowTex = null;
    private static string s_strErrorBayWindowTex = null;
    public static Texture2D ERROR_BAY_WINDOW_TEXTURE
    {
        get
        {
            if (null != s_ErrorBayWindowTex) return s_ErrorBayWindowTex;
            if (string.IsNullOrEmpty(s_strErrorBayWindowTex))
            {
                s_strErrorBayWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_BAY_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorBayWindowTex))
            {
                s_ErrorBayWindowTex = Resources.Load<Texture2D>(s_strErrorBayWindowTex);
            }
            return s_ErrorBayWindowTex;
        }
    }
    private static Texture2D s_NormalFrenchWindowTex = null;
    private static string s_strNormalFrenchWindowTex = null;
    public static Texture2D NORMAL_FRENCH_WINDOW_TEXTURE
    {
        get
        {
            // French-window textures repeat the four-state pattern.
            if (null != s_NormalFrenchWindowTex) return s_NormalFrenchWindowTex;
            if (string.IsNullOrEmpty(s_strNormalFrenchWindowTex))
            {
                s_strNormalFrenchWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_FRENCH_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalFrenchWindowTex))
            {
                s_NormalFrenchWindowTex = Resources.Load<Texture2D>(s_strNormalFrenchWindowTex);
            }
            return s_NormalFrenchWindowTex;
        }
    }
    private static Texture2D s_HoverFrenchWindowTex = null;
    private static string s_strHoverFrenchWindowTex = null;
    public static Texture2D HOVER_FRENCH_WINDOW_TEXTURE
    {
        get
        {
            if (s_HoverFrenchWindowTex != null) return s_HoverFrenchWindowTex;
            if (string.IsNullOrEmpty(s_strHoverFrenchWindowTex))
            {
                s_strHoverFrenchWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_FRENCH_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverFrenchWindowTex))
            {
                s_HoverFrenchWindowTex = Resources.Load<Texture2D>(s_strHoverFrenchWindowTex);
            }
            return s_HoverFrenchWindowTex;
        }
    }
    private static Texture2D s_SelectedFrenchWindowTex = null;
    private static string s_strSelectedFrenchWindowTex = null;
    public static Texture2D SELECTED_FRENCH_WINDOW_TEXTURE
    {
        get
        {
            if (s_SelectedFrenchWindowTex != null) return s_SelectedFrenchWindowTex;
            if (string.IsNullOrEmpty(s_strSelectedFrenchWindowTex))
            {
                s_strSelectedFrenchWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SELECTED_FRENCH_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strSelectedFrenchWindowTex))
            {
                s_SelectedFrenchWindowTex = Resources.Load<Texture2D>(s_strSelectedFrenchWindowTex);
            }
            return s_SelectedFrenchWindowTex;
        }
    }
    private static Texture2D s_ErrorFrenchWindowTex = null;
    private static string s_strErrorFrenchWindowTex = null;
    public static Texture2D ERROR_FRENCH_WINDOW_TEXTURE
    {
        get
        {
            if (null != s_ErrorFrenchWindowTex) return s_ErrorFrenchWindowTex;
            if (string.IsNullOrEmpty(s_strErrorFrenchWindowTex))
            {
                s_strErrorFrenchWindowTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_FRENCH_WINDOW_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorFrenchWindowTex))
            {
                s_ErrorFrenchWindowTex = Resources.Load<Texture2D>(s_strErrorFrenchWindowTex);
            }
            return s_ErrorFrenchWindowTex;
        }
    }
    private static Texture2D s_CameraTargetTexture = null;
    private static string s_strCameraTargetTexture = null;
    public static Texture2D CAMERA_TARGET_TEXTURE
    {
        get
        {
            // Loaded like the UI textures, but it is not part of the array Init hands to GLDraw.
            if (null != s_CameraTargetTexture) return s_CameraTargetTexture;
            if (string.IsNullOrEmpty(s_strCameraTargetTexture))
            {
                s_strCameraTargetTexture = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "CAMERA_TARGET_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strCameraTargetTexture))
            {
                s_CameraTargetTexture = Resources.Load<Texture2D>(s_strCameraTargetTexture);
            }
            return s_CameraTargetTexture;
        }
    }
    private static Texture2D s_NormalPillarTex = null;
    private static string s_strNormalPillarTex = null;
    public static Texture2D NORMAL_PILLAR_TEXTURE
    {
        get
        {
            // Pillar textures come in three states only (normal, hover, error); there is no
            // selected variant.
            if (s_NormalPillarTex != null) return s_NormalPillarTex;
            if (string.IsNullOrEmpty(s_strNormalPillarTex))
            {
                s_strNormalPillarTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_PILLAR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalPillarTex))
            {
                s_NormalPillarTex = Resources.Load<Texture2D>(s_strNormalPillarTex);
            }
            return s_NormalPillarTex;
        }
    }
    private static Texture2D s_HoverPillarTex = null;
    private static string s_strHoverPillarTex = null;
    public static Texture2D HOVER_PILLAR_TEXTURE
    {
        get
        {
            if (s_HoverPillarTex != null) return s_HoverPillarTex;
            if (string.IsNullOrEmpty(s_strHoverPillarTex))
            {
                s_strHoverPillarTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_PILLAR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverPillarTex))
            {
                s_HoverPillarTex = Resources.Load<Texture2D>(s_strHoverPillarTex);
            }
            return s_HoverPillarTex;
        }
    }
    private static Texture2D s_ErrorPillarTex = null;
    private static string s_strErrorPillarTex = null;
    public static Texture2D ERROR_PILLAR_TEXTURE
    {
        get
        {
            if (s_ErrorPillarTex != null) return s_ErrorPillarTex;
            if (string.IsNullOrEmpty(s_strErrorPillarTex))
            {
                s_strErrorPillarTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_PILLAR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorPillarTex))
            {
                s_ErrorPillarTex = Resources.Load<Texture2D>(s_strErrorPillarTex);
            }
            return s_ErrorPillarTex;
        }
    }
    private static Texture2D s_NormalWallHoleTex = null;
    private static string s_strNormalWallHoleTex = null;
    public static Texture2D NORMAL_WALLHOLE_TEXTURE
    {
        get
        {
            // Wall-hole textures are also three-state: normal here, then hover and error further
            // down.
            if (null != s_NormalWallHoleTex) return s_NormalWallHoleTex;
            if (string.IsNullOrEmpty(s_strNormalWallHoleTex))
            {
                s_strNormalWallHoleTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_WALLHOLE_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalWallHoleTex))
            {
                s_NormalWallHoleTex = Resources.Load<Texture2D>(s_strNormalWallHoleTex);
            }
            return s_NormalWallHoleTex;
        }
    }

    private static Texture2D s_NormalCrossHairTex = null;
    private static string s_strNormalCrossHairTex = null;
    public static Texture2D NORMAL_CROSSHAIR_TEXTURE
    {
        get
        {
            // The crosshair has only normal and error textures, and both are passed to GLDraw by
            // Init.
            if (null != s_NormalCrossHairTex) return s_NormalCrossHairTex;
            if (string.IsNullOrEmpty(s_strNormalCrossHairTex))
            {
                s_strNormalCrossHairTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_CROSSHAIR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalCrossHairTex))
            {
                s_NormalCrossHairTex = Resources.Load<Texture2D>(s_strNormalCrossHairTex);
            }
            return s_NormalCrossHairTex;
        }
    }  
    private static Texture2D s_ErrorCrossHairTex = null;
    private static string s_strErrorCrossHairTex = null;
    public static Texture2D ERROR_CROSSHAIR_TEXTURE
    {
        get
        {
            if (null != s_ErrorCrossHairTex) return s_ErrorCrossHairTex;
            if (string.IsNullOrEmpty(s_strErrorCrossHairTex))
            {
                s_strErrorCrossHairTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_CROSSHAIR_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorCrossHairTex))
            {
                s_ErrorCrossHairTex = Resources.Load<Texture2D>(s_strErrorCrossHairTex);
            }
            return s_ErrorCrossHairTex;
        }
    }

    private static Texture2D s_HoverWallHoleTex = null;
    private static string s_strHoverWallHoleTex = null;
    public static Texture2D HOVER_WALLHOLE_TEXTURE
    {
        get
        {
            if (null != s_HoverWallHoleTex) return s_HoverWallHoleTex;
            if (string.IsNullOrEmpty(s_strHoverWallHoleTex))
            {
                s_strHoverWallHoleTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_WALLHOLE_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverWallHoleTex))
            {
                s_HoverWallHoleTex = Resources.Load<Texture2D>(s_strHoverWallHoleTex);
            }
            return s_HoverWallHoleTex;
        }
    }
    private static Texture2D s_ErrorWallHoleTex = null;
    private static string s_strErrorWallHoleTex = null;
    public static Texture2D ERROR_WALLHOLE_TEXTURE
    {
        get
        {
            if (null != s_ErrorWallHoleTex) return s_ErrorWallHoleTex;
            if (string.IsNullOrEmpty(s_strErrorWallHoleTex))
            {
                s_strErrorWallHoleTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_WALLHOLE_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorWallHoleTex))
            {
                s_ErrorWallHoleTex = Resources.Load<Texture2D>(s_strErrorWallHoleTex);
            }
            return s_ErrorWallHoleTex;
        }
    }

    /// <summary>
    /// Railing textures: normal, hover and error, using the same lazy texture loading.
    /// </summary>
    private static Texture2D s_NormalRailingTex = null;
    private static string s_strNormalRailingTex = null;
    public static Texture2D NORMAL_RAILING_TEXTURE
    {
        get
        {
            if (null != s_NormalRailingTex) return s_NormalRailingTex;
            if (string.IsNullOrEmpty(s_strNormalRailingTex))
            {
                s_strNormalRailingTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_RAILING_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalRailingTex))
            {
                s_NormalRailingTex = Resources.Load<Texture2D>(s_strNormalRailingTex);
            }
            return s_NormalRailingTex;
        }
    }
    private static Texture2D s_HoverRailingTex = null;
    private static string s_strHoverRailingTex = null;
    public static Texture2D HOVER_RAILING_TEXTURE
    {
        get
        {
            if (null != s_HoverRailingTex) return s_HoverRailingTex;
            if (string.IsNullOrEmpty(s_strHoverRailingTex))
            {
                s_strHoverRailingTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_RAILING_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverRailingTex))
            {
                s_HoverRailingTex = Resources.Load<Texture2D>(s_strHoverRailingTex);
            }
            return s_HoverRailingTex;
        }
    }
    private static Texture2D s_ErrorRailingTex = null;
    private static string s_strErrorRailingTex = null;
    public static Texture2D ERROR_RAILING_TEXTURE
    {
        get
        {
            if (null != s_ErrorRailingTex) return s_ErrorRailingTex;
            if (string.IsNullOrEmpty(s_strErrorRailingTex))
            {
                s_strErrorRailingTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_RAILING_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorRailingTex))
            {
                s_ErrorRailingTex = Resources.Load<Texture2D>(s_strErrorRailingTex);
            }
            return s_ErrorRailingTex;
        }
    }

    private static Texture2D s_NormalFlueTex = null;
    private static string s_strNormalFlueTex = null;
    /// <summary>
    /// Flue textures: normal, hover and error. The error getter also logs its resource path
    /// whenever it attempts a load.
    /// </summary>
    public static Texture2D NORMAL_FLUE_TEXTURE
    {
        get 
        {
            if (null != s_NormalFlueTex) return s_NormalFlueTex;
            if (string.IsNullOrEmpty(s_strNormalFlueTex))
            {
                s_strNormalFlueTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NORMAL_FLUE_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strNormalFlueTex))
            {
                s_NormalFlueTex = Resources.Load<Texture2D>(s_strNormalFlueTex);
            }
            return s_NormalFlueTex;
        }
    }

    //UI目录
    private static Texture2D s_UIDirectoryTex = null;
    private static string s_strUIDirectoryTex = null;
    /// <summary>
    /// Directory texture for the UI. Init appends it as the last element of the GLDraw texture
    /// array.
    /// </summary>
    public static Texture2D UI_DIRECTORY_TEXTURE
    {
        get
        {
            if (null != s_UIDirectoryTex) return s_UIDirectoryTex;
            if (string.IsNullOrEmpty(s_strUIDirectoryTex))
            {
                s_strUIDirectoryTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "UI_DIRECTORY_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strUIDirectoryTex))
            {
                s_UIDirectoryTex = Resources.Load<Texture2D>(s_strUIDirectoryTex);
            }
            return s_UIDirectoryTex;
        }
    }

    private static Texture2D s_HoverFlueTex = null;
    private static string s_strHoverFlueTex = null;
    public static Texture2D HOVER_FLUE_TEXTURE
    {       
        get 
        {
            if (s_HoverFlueTex != null) return s_HoverFlueTex;
            if (string.IsNullOrEmpty(s_strHoverFlueTex))
            {
                s_strHoverFlueTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOVER_FLUE_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strHoverFlueTex))
            {
                s_HoverFlueTex = Resources.Load<Texture2D>(s_strHoverFlueTex);
            }
            return s_HoverFlueTex;
        }
    }
    private static Texture2D s_ErrorFlueTex = null;
    private static string s_strErrorFlueTex = null;
    public static Texture2D ERROR_FLUE_TEXTURE
    {
        get
        {
            if (null != s_ErrorFlueTex) return s_ErrorFlueTex;
            if (string.IsNullOrEmpty(s_strErrorFlueTex))
            {
                s_strErrorFlueTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "ERROR_FLUE_TEXTURE");
            }
            if (!string.IsNullOrEmpty(s_strErrorFlueTex))
            {
                s_ErrorFlueTex = Resources.Load<Texture2D>(s_strErrorFlueTex);
                // This runs on every access while the texture is still null, because each such
                // access attempts the load again.
                Debug.Log(s_strErrorFlueTex);
            }
            return s_ErrorFlueTex;
        }
    }
    #endregion Texture

    #region Unit
    /// <summary>
    /// 最小门窗宽
    /// </summary>
    private static float s_fMin_Windoor_Width = -1.0f;
    /// <summary>
    /// Lower bound on door and window width, read lazily. It is returned as -1 while the config
    /// entry is missing.
    /// </summary>
    public static float MIN_WINDOOR_WIDTH
    {
        get
        {
            if (s_fMin_Windoor_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_WINDOOR_WIDTH", out s_fMin_Windoor_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_WINDOOR_WIDTH] failed to get value."));
                s_fMin_Windoor_Width = -1f;
            }
            return s_fMin_Windoor_Width;
        }
    }

    /// <summary>
    /// 最大门窗宽
    /// </summary>
    private static float s_fMax_Windoor_Width = -1.0f;
    /// <summary>
    /// Upper bound on door and window width. It is cached independently of the minimum, so no
    /// ordering between them is checked.
    /// </summary>
    public static float MAX_WINDOOR_WIDTH
    {
        get
        {
            if (s_fMax_Windoor_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MAX_WINDOOR_WIDTH", out s_fMax_Windoor_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_fMax_Windoor_Width = -1f;
            }
            return s_fMax_Windoor_Width;
        }
    }

    /// <summary>
    /// 最小扶手宽
    /// </summary>
    private static float s_fMin_Rail_Width = -1.0f;
    public static float MIN_RAIL_WIDTH
    {
        get
        {
            // Minimum railing width, using the negative-sentinel float cache.
            if (s_fMin_Rail_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "MIN_RAIL_WIDTH", out s_fMin_Rail_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.MIN_RAIL_WIDTH] failed to get value."));
                s_fMin_Rail_Width = -1f;
            }
            return s_fMin_Rail_Width;
        }
    }

    private static float s_fRail_Prop_Height = -1.0f;
    public static float RAIL_PROP_HEIGHT
    {
        get
        {
            // Railing height value read from config and cached once it is non-negative.
            if (s_fRail_Prop_Height < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "RAIL_PROP_HEIGHT", out s_fRail_Prop_Height))
            {
                Debug.LogError(string.Format("[DefaultProperty.RAIL_PROP_HEIGHT] failed to get value."));
                s_fRail_Prop_Height = -1f;
            }
            return s_fRail_Prop_Height;
        }
    }

    private static float s_fRail_Body_Width = -1.0f;
    public static float RAIL_BODY_WIDTH
    {
        get
        {
            // Railing body width. A failed read gives -1 and a retry on the next access.
            if (s_fRail_Body_Width < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "RAIL_BODY_WIDTH", out s_fRail_Body_Width))
            {
                Debug.LogError(string.Format("[DefaultProperty.RAIL_BODY_WIDTH] failed to get value."));
                s_fRail_Body_Width = -1f;
            }
            return s_fRail_Body_Width;
        }
    }

    /// <summary>
    /// 阳台位移增量
    /// </summary>
    private static float s_fRail_AddDelta_X = -1.0f;
    public static float RAIL_ADDDELTA_X
    {
        get
        {
            // Horizontal step for the balcony offset from config. A configured negative step would
            // be re-read on every access, because it looks unread.
            if (s_fRail_AddDelta_X < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "RAIL_ADDDELTA_X", out s_fRail_AddDelta_X))
            {
                Debug.LogError(string.Format("[DefaultProperty.RAIL_ADDDELTA_X] failed to get value."));
                s_fRail_AddDelta_X = -1f;
            }
            return s_fRail_AddDelta_X;
        }
    }

    #endregion Unit

    #region Path

    /// <summary>
    /// 单门
    /// </summary>
    private static string s_strSingle_Door_Path = null;
    public static string SINGLE_DOOR_PATH
    {
        get
        {
            // The path strings are cached on a null check only, unlike the IsNullOrEmpty checks
            // elsewhere. An empty string from config is therefore cached and never re-read, while
            // a null result sends the next access back to config.
            if (null == s_strSingle_Door_Path)
            {
                s_strSingle_Door_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SINGLE_DOOR_PATH");
            }
            return s_strSingle_Door_Path;
        }
    }

    /// <summary>
    /// 双开门
    /// </summary>
    private static string s_strDouble_Door_Path = null;
    public static string DOUBLE_DOOR_PATH
    {
        get
        {
            // Same null-only caching as the single-door path. There is no error log; a missing
            // entry simply comes back as null.
            if (s_strDouble_Door_Path == null)
            {
                s_strDouble_Door_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DOUBLE_DOOR_PATH");
            }
            return s_strDouble_Door_Path;
        }
    }

    /// <summary>
    /// 移门
    /// </summary>
    private static string s_strMove_Door_Path = null;
    public static string MOVE_DOOR_PATH
    {
        get
        {
            // Sliding-door resource path, read with the same null-only caching.
            if (s_strMove_Door_Path == null)
            {
                s_strMove_Door_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "MOVE_DOOR_PATH");
            }
            return s_strMove_Door_Path;
        }
    }

    private static string s_strMove_Door_Path0 = null;
    public static string MOVE_DOOR_PATH0
    {
        get
        {
            // A second sliding-door path under its own key MOVE_DOOR_PATH0, cached separately from
            // MOVE_DOOR_PATH.
            if (s_strMove_Door_Path0 == null)
            {
                s_strMove_Door_Path0 = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "MOVE_DOOR_PATH0");
            }
            return s_strMove_Door_Path0;
        }
    }

    /// <summary>
    /// 窗
    /// </summary>
    private static string s_strWindow_Path = null;
    public static string WINDOW_PATH
    {
        get
        {
            // Window resource path. Callers receive null without any log if config lacks the
            // entry.
            if (null == s_strWindow_Path)
            {
                s_strWindow_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "WINDOW_PATH");
            }
            return s_strWindow_Path;
        }
    }
    /// <summary>
    /// 飘窗
    /// </summary>
    private static string s_strBay_window_Path = null;
    public static string BAY_WINDOW_PATH
    {
        get
        {
            // Bay-window path. BAY_WINDOW_PATH0 below reads a separate key into a separate cache.
            if (null == s_strBay_window_Path)
            {
                s_strBay_window_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "BAY_WINDOW_PATH");
            }
            return s_strBay_window_Path;

        }
    }

    /// <summary>
    /// 飘窗
    /// </summary>
    private static string s_strBay_Window_Path0 = null;
    public static string BAY_WINDOW_PATH0
    {
        get
        {
            // Second bay-window path, cached independently of BAY_WINDOW_PATH.
            if (null == s_strBay_Window_Path0)
            {
                s_strBay_Window_Path0 = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "BAY_WINDOW_PATH0");
            }
            return s_strBay_Window_Path0;

        }
    }

    /// <summary>
    /// 落地窗
    /// </summary>
    private static string s_strFrench_Window_Path = null;
    public static string FRENCH_WINDOW_PATH
    {
        get
        {
            // French-window resource path, with null-only caching.
            if (null == s_strFrench_Window_Path)
            {
                s_strFrench_Window_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "FRENCH_WINDOW_PATH");
            }
            return s_strFrench_Window_Path;
        }
    }

    /// <summary>
    /// 梁柱路径
    /// </summary>
    private static string s_strPillar_Path = null;
    public static string PILLAR_PATH
    {
        get
        {
            // Pillar resource path; it pairs with PILLAR_SIZE in the size region.
            if (null == s_strPillar_Path)
            {
                s_strPillar_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "PILLAR_PATH");
            }
            return s_strPillar_Path;
        }
    }

    /// <summary>
    /// 踢脚线资源路径
    /// </summary>
    private static string s_strSkirtingline_Path = null;
    public static string SKIRTINGLINE_PATH
    {
        get
        {
            // Skirting-line resource path from config, cached after the first non-null read.
            if (null == s_strSkirtingline_Path)
            {
                s_strSkirtingline_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "SKIRTINGLINE_PATH");
            }
            return s_strSkirtingline_Path;
        }
    }

    /// <summary>
    /// 天花板线资源路径
    /// </summary>
    private static string s_strCeilngLine_Path = null;
    public static string CEILINGLINE_PATH
    {
        get
        {
            // Ceiling-line resource path. Its sizes come from CEILING_LINESIZE and the concave and
            // convex variants.
            if (null == s_strCeilngLine_Path)
            {
                s_strCeilngLine_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "CEILINGLINE_PATH");
            }
            return s_strCeilngLine_Path;
        }
    }
    /// <summary>
    /// 扶手资源路径
    /// </summary>
    private static string s_strRail_Path = null;
    public static string RAIL_PATH
    {
        get
        {
            // Railing resource path; it pairs with RAIL_SIZE.
            if (null == s_strRail_Path)
            {
                s_strRail_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "RAIL_PATH");
            }
            return s_strRail_Path;
        }
    }

    #endregion Path

    #region Size
    /// <summary>
    /// 天花板线尺寸
    /// </summary>
    private static Vector3 s_CeilingLineSize = Vector3.zero;
    /// <summary>
    /// Vector sizes use Vector3.zero as the "not read" sentinel. A config entry of (0,0,0)
    /// therefore reads successfully but is queried again on every access. After a failed read the
    /// field is reset to zero, so the next access retries.
    /// </summary>
    public static Vector3 CEILING_LINESIZE
    {
        get
        {
            if (s_CeilingLineSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "CEILING_LINESIZE", out s_CeilingLineSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_CeilingLineSize = Vector3.zero;
            }
            return s_CeilingLineSize;
        }
    }
    private static Vector3 s_CeilingConcaveSize = Vector3.zero;
    /// <summary>
    /// 天花板ceiling_concave的尺寸
    /// </summary>
    public static Vector3 CEILING_CONCAVESIZE
    {
        get
        {
            // Same zero-sentinel cache for the concave ceiling profile size, under the key
            // CEILING_CONCAVESIZE.
            if (s_CeilingConcaveSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "CEILING_CONCAVESIZE", out s_CeilingConcaveSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_CeilingConcaveSize = Vector3.zero;
            }
            return s_CeilingConcaveSize;
        }
    }
    private static Vector3 s_CeilingConvexSize = Vector3.zero;
    /// <summary>
    /// 天花板ceiling_convex的尺寸
    /// </summary>
    public static Vector3 CEILING_CONVEXSIZE
    {
        get
        {
            // Same pattern for the convex profile size. A missing entry returns Vector3.zero.
            if (s_CeilingConvexSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "CEILING_CONVEXSIZE", out s_CeilingConvexSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_CeilingConvexSize = Vector3.zero;
            }
            return s_CeilingConvexSize;
        }
    }
    private static Vector3 s_vSingleDoorSize = Vector3.zero;
    /// <summary>
    /// 单门尺寸
    /// </summary>
    public static Vector3 SINGLE_DOOR_SIZE
    {
        get
        {
            // Default single-door dimensions. Callers that scale a model by this size get zero on
            // all axes while the entry is missing.
            if (s_vSingleDoorSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "SINGLE_DOOR_SIZE", out s_vSingleDoorSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vSingleDoorSize = Vector3.zero;
            }
            return s_vSingleDoorSize;
        }
    }

    private static Vector3 s_vDoubleDoorSize = Vector3.zero;
    /// <summary>
    /// 双开门尺寸
    /// </summary>
    public static Vector3 DOUBLE_DOOR_SIZE
    {
        get
        {
            // Default double-door dimensions, cached once non-zero.
            if (s_vDoubleDoorSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "DOUBLE_DOOR_SIZE", out s_vDoubleDoorSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vDoubleDoorSize = Vector3.zero;
            }
            return s_vDoubleDoorSize;
        }
    }

    private static Vector3 s_vMoveableDoorSize = Vector3.zero;
    /// <summary>
    /// 移门尺寸
    /// </summary>
    public static Vector3 MOVE_DOOR_SIZE
    {
        get
        {
            // Default sliding-door dimensions under MOVE_DOOR_SIZE. They sit beside the separate
            // MOVE_DOOR_SIZE0 entry.
            if (s_vMoveableDoorSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "MOVE_DOOR_SIZE", out s_vMoveableDoorSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vMoveableDoorSize = Vector3.zero;
            }
            return s_vMoveableDoorSize;
        }
    }

    private static Vector3 s_vMoveableDoorSize0 = Vector3.zero;
    /// <summary>
    /// MOVE_DOOR_SIZE0尺寸
    /// </summary>
    public static Vector3 MOVE_DOOR_SIZE0
    {
        get
        {
            // Second sliding-door size with its own key and cache, read independently of
            // MOVE_DOOR_SIZE.
            if (s_vMoveableDoorSize0 == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "MOVE_DOOR_SIZE0", out s_vMoveableDoorSize0))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vMoveableDoorSize0 = Vector3.zero;
            }
            return s_vMoveableDoorSize0;
        }
    }

    private static Vector3 s_vWindowSize = Vector3.zero;
    /// <summary>
    /// 窗尺寸
    /// </summary>
    public static Vector3 WINDOW_SIZE
    {
        get
        {
            // Default window dimensions. A missing entry yields Vector3.zero on each access.
            if (s_vWindowSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "WINDOW_SIZE", out s_vWindowSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vWindowSize = Vector3.zero;
            }
            return s_vWindowSize;
        }
    }

    private static Vector3 s_vBayWindowSize = Vector3.zero;
    /// <summary>
    /// 飘窗尺寸
    /// </summary>
    public static Vector3 BAY_WINDOW_SIZE
    {
        get
        {
            // Bay-window dimensions. BAY_WINDOW_SIZE0 below is cached separately.
            if (s_vBayWindowSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "BAY_WINDOW_SIZE", out s_vBayWindowSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vBayWindowSize = Vector3.zero;
            }
            return s_vBayWindowSize;
        }
    }
    private static Vector3 s_vBayWindowSize0 = Vector3.zero;
    /// <summary>
    /// 飘窗尺寸
    /// </summary>
    public static Vector3 BAY_WINDOW_SIZE0
    {
        get
        {
            // Second bay-window size under key BAY_WINDOW_SIZE0, with the same zero sentinel.
            if (s_vBayWindowSize0 == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "BAY_WINDOW_SIZE0", out s_vBayWindowSize0))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vBayWindowSize0 = Vector3.zero;
            }
            return s_vBayWindowSize0;
        }
    }
    private static Vector3 s_vFrenchWindowSize = Vector3.zero;
    /// <summary>
    /// 落地窗尺寸
    /// </summary>
    public static Vector3 FRENCH_WINDOW_SIZE
    {
        get
        {
            // French-window dimensions, using the zero-sentinel cache.
            if (s_vFrenchWindowSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "FRENCH_WINDOW_SIZE", out s_vFrenchWindowSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.MAX_WINDOOR_WIDTH] failed to get value."));
                s_vFrenchWindowSize = Vector3.zero;
            }
            return s_vFrenchWindowSize;
        }
    }
    private static Vector3 s_vPillarSize = Vector3.zero;
    /// <summary>
    /// 梁柱尺寸
    /// </summary>
    public static Vector3 PILLAR_SIZE
    {
        get
        {
            // Pillar dimensions. A missing entry logs under the PILLAR_SIZE tag and returns zero.
            if (s_vPillarSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "PILLAR_SIZE", out s_vPillarSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.PILLAR_SIZE] failed to get value."));
                s_vPillarSize = Vector3.zero;
            }
            return s_vPillarSize;
        }
    }
    private static Vector3 s_vRailSize = Vector3.zero;
    /// <summary>
    /// 扶手尺寸
    /// </summary>
    public static Vector3 RAIL_SIZE
    {
        get
        {
            // Railing dimensions. The log tag is spelled RAIl_SIZE, so searching logs for
            // RAIL_SIZE will not find it.
            if (s_vRailSize == Vector3.zero && !Sington<ConfigFileMgr>.Instance().GetVector3("DefaultProperty", "DefaultProperty", "RAIL_SIZE", out s_vRailSize))
            {
                Debug.LogError(string.Format("[DefaultProperty.RAIl_SIZE] failed to get value."));
                s_vRailSize = Vector3.zero;
            }
            return s_vRailSize;
        }
    }
    #endregion Size

    #region 灯光

    /// <summary>
    /// Quaternion.identity is the "not read" sentinel. Unity's Quaternion equality is approximate,
    /// so a configured rotation very close to identity also looks unread and is fetched again on
    /// each access.
    /// </summary>
    private static Quaternion s_Light_Direction = Quaternion.identity;
    /// <summary>
    /// 默认灯光方向
    /// </summary>
    public static Quaternion LIGHT_DIRECTION
    {
        get
        {
            // GetRotation fills the cache through its out argument. On failure the field is forced
            // back to identity so that later accesses retry.
            if (s_Light_Direction == Quaternion.identity && !Sington<ConfigFileMgr>.Instance().GetRotation("DefaultProperty", "DefaultProperty", "LIGHT_DIRECTION", out s_Light_Direction))
            {
                Debug.LogError(string.Format("[DefaultProperty.LIGHT_DIRECTION] failed to get value."));
                s_Light_Direction = Quaternion.identity;
            }
            return s_Light_Direction;
        }
    }

    private static float s_fWall_Spotlight_Gap = -1.0f;
    public static float WALL_SPOTLIGHT_GAP
    {
        get
        {
            // Gap between wall and spot light, read with the negative-sentinel float cache.
            if (s_fWall_Spotlight_Gap < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "WALL_SPOTLIGHT_GAP", out s_fWall_Spotlight_Gap))
            {
                Debug.LogError(string.Format("[DefaultProperty.UNIT_RATIO] failed to get value."));
                s_fWall_Spotlight_Gap = -1f;
            }
            return s_fWall_Spotlight_Gap;
        }
    }

    #endregion 灯光

    #region SkyBox
    /// <summary>
    /// 红线布的路径
    /// </summary>
    private static string s_strHouseBoundaryPath = null;
    public static string HOUSE_BOUNDARY_PATH
    {
        get
        {
            // Path of the boundary resource. It uses null-only caching, and missing entries return
            // null silently.
            if (null == s_strHouseBoundaryPath)
            {
                s_strHouseBoundaryPath = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "HOUSE_BOUNDARY_PATH");
            }
            return s_strHouseBoundaryPath;
        }
    }

    /// <summary>
    /// 白天天空盒路径
    /// </summary>
    private static string s_strDay_Sky_Path = null;
    public static string DAY_SKY_PATH
    {
        get
        {
            // Day skybox path. It is read once and cached even if config returns an empty string.
            if (null == s_strDay_Sky_Path)
            {
                s_strDay_Sky_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "DAY_SKY_PATH");
            }
            return s_strDay_Sky_Path;
        }
    }

    /// <summary>
    /// 夜间天空盒路径
    /// </summary>
    private static string s_strNight_Sky_Path = null;
    public static string NIGHT_SKY_PATH
    {
        get
        {
            // Night skybox path, with the same null-only caching as the day path.
            if (null == s_strNight_Sky_Path)
            {
                s_strNight_Sky_Path = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "NIGHT_SKY_PATH");
            }
            return s_strNight_Sky_Path;
        }
    }
    #endregion SkyBox

    #region Category
    /// <summary>
    /// -1 is the "not read" sentinel, so a negative category id from config is re-read on every
    /// access. A failed read also leaves -1.
    /// </summary>
    private static int s_nDefault_CategoryId = -1;
    public static int DEFAULT_CATEGORYID
    {
        get
        {
            if (s_nDefault_CategoryId < 0 && !Sington<ConfigFileMgr>.Instance().GetIntValue("DefaultProperty", "DefaultProperty", "DEFAULT_CATEGORYID", out s_nDefault_CategoryId))
            {
                Debug.LogError(string.Format("[DefaultProperty.DEFAULT_CATEGORYID] failed to get value."));
                s_nDefault_CategoryId = -1;
            }
            return s_nDefault_CategoryId;
        }
    }
    #endregion Category

    /// <summary>
    /// 获取 Render“大小”
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private static Dictionary<string, object[]> s_renderInfo = new Dictionary<string, object[]>();
    /// <summary>
    /// On first use, every key in the RenderInfo group is loaded and each value is split on commas:
    /// "a,b,c" becomes {"a","b","c"}. The parts stay strings, so callers must parse them. The
    /// stored arrays are string[] viewed as object[], so writing a non-string into a returned array
    /// throws ArrayTypeMismatchException. An unknown key returns null.
    /// </summary>
    public static object[] GetRenderInfo(string key)
    {
        // Loading is keyed on the dictionary being empty. If the group has no entries, the load
        // runs again on every call. Once any entry is loaded, later config changes are not picked
        // up.
        if (s_renderInfo.Count == 0)
        {
            Dictionary<string, string> values = Sington<ConfigFileMgr>.Instance().GetValues("DefaultProperty", "RenderInfo");
            if (null == values || values.Count <= 0)
            {
                Debug.LogError(string.Format("[DefaultProperty.Render_Size] failed to get values."));
            }
            foreach (KeyValuePair<string, string> kvp in values)
            {
                string[] szArr = kvp.Value.Split(',');
                // Add would throw on a repeated key, but the source is itself a dictionary, so
                // keys arrive unique.
                s_renderInfo.Add(kvp.Key, szArr);
            }
        }
        if (s_renderInfo.ContainsKey(key))
        {
            return s_renderInfo[key];
        }
        return null;
    }

    /// <summary>
    /// 俯视旋转速度
    /// </summary>
    private static float s_fOverLook_Rotate_Speed = -1.0f;
    /// <summary>
    /// Rotation speed for the overhead view, using the negative-sentinel float cache.
    /// </summary>
    public static float OVERLOOK_ROTATE_SPEED
    {
        get
        {
            if (s_fOverLook_Rotate_Speed < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "OVERLOOK_ROTATE_SPEED", out s_fOverLook_Rotate_Speed))
            {
                Debug.LogError(string.Format("[DefaultProperty.OVERLOOK_ROTATE_SPEED] failed to get value."));
                s_fOverLook_Rotate_Speed = -1f;
            }
            return s_fOverLook_Rotate_Speed;
        }
    }

    /// <summary>
    /// 漫游旋转速度
    /// </summary>
    private static float s_fRoma_Rotate_Speed = -1.0f;
    /// <summary>
    /// Rotation speed for the roaming view. It is read and cached independently of the overhead
    /// speed.
    /// </summary>
    public static float ROMA_ROTATE_SPEED
    {
        get
        {
            if (s_fRoma_Rotate_Speed < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "DefaultProperty", "ROMA_ROTATE_SPEED", out s_fRoma_Rotate_Speed))
            {
                Debug.LogError(string.Format("[DefaultProperty.METER_TO_MILLIMETER] failed to get value."));
                s_fRoma_Rotate_Speed = -1f;
            }
            return s_fRoma_Rotate_Speed;
        }
    }

    /// <summary>
    /// 是否异步加载
    /// </summary>
    private static float s_nIs_Load_Async = -1.0f;
    /// <summary>
    /// Read from the ResourceLoadModel group and returned as a float rather than a bool, so callers
    /// compare numbers. It returns -1 while the entry is missing.
    /// </summary>
    public static float IS_LOAD_ASYNC
    {
        get
        {
            if (s_nIs_Load_Async < 0f && !Sington<ConfigFileMgr>.Instance().GetFloatValue("DefaultProperty", "ResourceLoadModel", "IS_LOAD_ASYNC", out s_nIs_Load_Async))
            {
                Debug.LogError(string.Format("[DefaultProperty.METER_TO_MILLIMETER] failed to get value."));
                s_nIs_Load_Async = -1f;
            }
            return s_nIs_Load_Async;
        }
    }

    /// <summary>
    /// 渲染模式
    /// </summary>
    private static string s_fRender_Model = "";
    /// <summary>
    /// Stored as text and parsed on every access. int.Parse throws on non-numeric text. An empty
    /// entry logs and returns -1, and the next access reads config again.
    /// </summary>
    public static int RENDERMODEL
    {
        get
        {
            if (string.IsNullOrEmpty(s_fRender_Model))
            {
                s_fRender_Model = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "RealTimeSeting", "RENDERMODEL");
            }
            if (!string.IsNullOrEmpty(s_fRender_Model))
            {
                return int.Parse(s_fRender_Model);
            }
            Debug.LogError(string.Format("[DefaultProperty.RENDERMODEL] failed to get value."));
            return -1;
        }
        // Persists to the RealTimeSeting group. InitApp sets this to 3 on the first run, whatever
        // the hardware.
        set
        {
            s_fRender_Model = value.ToString();
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "RealTimeSeting", "RENDERMODEL", s_fRender_Model);
        }
    }

    /// <summary>
    /// app 初始化状态
    /// </summary>
    private static int s_appInit_State = -1;
    /// <summary>
    /// -1 marks "not read yet". Init compares the value with 0 to decide whether to run the
    /// hardware probe. InitApp sets it to 1 and persists it, so the probe runs only until that
    /// write is saved.
    /// </summary>
    public static int AppInitState
    {
        get
        {
            // The success result of GetIntValue is not checked here; the field keeps whatever the
            // out argument delivered.
            if (s_appInit_State == -1)
                Sington<ConfigFileMgr>.Instance().GetIntValue("DefaultProperty", "AppInit", "State", out s_appInit_State);
            return s_appInit_State;
        }
        set
        {
            s_appInit_State = value;
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "AppInit", "State", s_appInit_State.ToString());
        }
    }

    /// <summary>
    /// 渲染等级
    /// </summary>
    private static int s_fRender_MeshLevel = -1;
    /// <summary>
    /// Read-only in the shown code. The cache changes only through MeshLevelInit; until then it
    /// keeps the first value read from config.
    /// </summary>
    public static int MeshLevel
    {
        get
        {
            if (s_fRender_MeshLevel == -1)
                Sington<ConfigFileMgr>.Instance().GetIntValue("DefaultProperty", "RealTimeSeting", "MeshLevel", out s_fRender_MeshLevel);
            return s_fRender_MeshLevel;
        }
    }

    /// <summary>
    /// 预设渲染等级
    /// 用于判断switch模式下是否切换渲染等级
    /// </summary>
    private static int s_presetMeshLevel = -1;
    /// <summary>
    /// On first read this copies MeshLevel. The setter persists to the same MeshLevel config key
    /// that MeshLevelInit writes, but it does not touch MeshLevel's cache, so MeshLevel keeps
    /// returning its cached value within the process.
    /// </summary>
    public static int PresetMeshLevel
    {
        get
        {
            if (s_presetMeshLevel == -1)
                s_presetMeshLevel = MeshLevel;
            return s_presetMeshLevel;
        }
        set
        {
            Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "RealTimeSeting", "MeshLevel", value.ToString());
            s_presetMeshLevel = value;
        }
    }

    /// <summary>
    /// Sets the mesh level cache and persists it together. It is called from InitApp with 1 or 2,
    /// and its log line records the level chosen.
    /// </summary>
    public static void MeshLevelInit(int level)
    {
        Debug.Log("[DefaultProperty] init mesh level :" + level);
        s_fRender_MeshLevel = level;
        Sington<ConfigFileMgr>.Instance().UpdateValue("DefaultProperty", "RealTimeSeting", "MeshLevel", s_fRender_MeshLevel.ToString());
    }

    /// <summary>
    /// Reading each property in this array performs its lazy Resources.Load, so this call also
    /// fills every listed texture cache. Any texture that fails to load goes into the array as
    /// null.
    /// </summary>
    public static void Init()
    {
        GLDraw.InitUITextures(new Texture2D[]
        {
            DefaultProperty.NORMAL_SINGLE_DOOR_TEXTURE,
            DefaultProperty.HOVER_SINGLE_DOOR_TEXTURE,
            DefaultProperty.SELECTED_SINGLE_DOOR_TEXTURE,
            DefaultProperty.ERROR_SINGLE_DOOR_TEXTURE,
            DefaultProperty.NORMAL_DOUBLE_DOOR_TEXTURE,
            DefaultProperty.HOVER_DOUBLE_DOOR_TEXTURE,
            DefaultProperty.SELECTED_DOUBLE_DOOR_TEXTURE,
            DefaultProperty.ERROR_DOUBLE_DOOR_TEXTURE,
            DefaultProperty.NORMAL_MOVE_DOOR_TEXTURE,
            DefaultProperty.HOVER_MOVE_DOOR_TEXTURE,
            DefaultProperty.SELECTED_MOVE_DOOR_TEXTURE,
            DefaultProperty.ERROR_MOVE_DOOR_TEXTURE,
            DefaultProperty.NORMAL_WINDOW_TEXTURE,
            DefaultProperty.HOVER_WINDOW_TEXTURE,
            DefaultProperty.SELECTED_WINDOW_TEXTURE,
            DefaultProperty.ERROR_WINDOW_TEXTURE,
            DefaultProperty.NORMAL_BAY_WINDOW_TEXTURE,
            DefaultProperty.HOVER_BAY_WINDOW_TEXTURE,
            DefaultProperty.SELECTED_BAY_WINDOW_TEXTURE,
            DefaultProperty.ERROR_BAY_WINDOW_TEXTURE,
            DefaultProperty.NORMAL_FRENCH_WINDOW_TEXTURE,
            DefaultProperty.HOVER_FRENCH_WINDOW_TEXTURE,
            DefaultProperty.SELECTED_FRENCH_WINDOW_TEXTURE,
            DefaultProperty.ERROR_FRENCH_WINDOW_TEXTURE,
            DefaultProperty.NORMAL_PILLAR_TEXTURE,
            DefaultProperty.HOVER_PILLAR_TEXTURE,
            DefaultProperty.ERROR_PILLAR_TEXTURE,
            DefaultProperty.NORMAL_FLUE_TEXTURE,
            DefaultProperty.HOVER_FLUE_TEXTURE,
            DefaultProperty.ERROR_FLUE_TEXTURE,
            DefaultProperty.NORMAL_RAILING_TEXTURE,
            DefaultProperty.HOVER_RAILING_TEXTURE,
            DefaultProperty.ERROR_RAILING_TEXTURE,
            DefaultProperty.NORMAL_WALLHOLE_TEXTURE,
            DefaultProperty.HOVER_WALLHOLE_TEXTURE,
            DefaultProperty.ERROR_WALLHOLE_TEXTURE,
            DefaultProperty.NORMAL_CROSSHAIR_TEXTURE,
            DefaultProperty.ERROR_CROSSHAIR_TEXTURE,
            //UI目录
            DefaultProperty.UI_DIRECTORY_TEXTURE,
        });
        // Starts loading the logo. LOGO_TEXTURE stays null until LoadImg's callback stores a
        // texture.
        LoadLogoTex();

        // Applies the collision flag once at startup; a later change to IGNORELAYERCOLLISION is
        // not applied from here.
        global::SystemSettings.OpenFurCollision(DefaultProperty.IGNORELAYERCOLLISION);

        // Only an exact 0 triggers the first-run setup. The -1 "unread" value and 1 both skip it.
        if(DefaultProperty.AppInitState == 0)
        {
            InitApp();
        }
    }

    #region 初始化APP
    /// <summary>
    /// Runs on first launch. It chooses mesh level 1 or 2 from the system specs, forces the render
    /// model to 3, and marks initialisation as done.
    /// </summary>
    private static void InitApp()
    {
        // These values are read from Unity's SystemInfo at call time.
        int graphicsMemorySize = SystemInfo.graphicsMemorySize;                        //显存 MB为单位
        int systemMemorySize = SystemInfo.systemMemorySize;                            //内存 MB为单位   

        int processorFrequency = SystemInfo.processorFrequency;                        //cpu频率 MHz
        int processorCount = SystemInfo.processorCount;                                //cpu核心数
        string graphicsDeviceName = SystemInfo.graphicsDeviceName;                     //显卡名称        

        // Level 1 is the default; only the NVIDIA checks below can raise it to 2.
        int meshLevel = 1;

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("RAM: " + systemMemorySize);
        sb.AppendLine("GRAM: " + graphicsMemorySize);
        sb.AppendLine("CPU Frequency : " + processorFrequency);
        sb.AppendLine("CPU Core : " + processorCount);
        sb.AppendLine("Graphics Device : " + graphicsDeviceName);
        // Logs the hardware summary so that the chosen level can be traced from logs.
        Debug.Log(sb.ToString());
        // All four limits must hold, using the units in the inline comments. For example, 2048 MB
        // video memory, 8192 MB RAM, 2400 MHz and 4 cores pass. 1024 MB video memory fails,
        // leaving level 1 without the name check.
        if (graphicsMemorySize >= 1500 && systemMemorySize >= 3200 && processorFrequency >= 1600 && processorCount >= 2)
        {
            //显卡是否为750以上
            string szNvidia = "NVIDIA";
            if (graphicsDeviceName.Contains(szNvidia))
            {
                // The device name is split on spaces and searched for the first token that begins
                // with "GT", ignoring case. "NVIDIA GeForce GTX 1060" gives tokens NVIDIA,
                // GeForce, GTX, 1060; "GeForce" does not match because its second letter is 'e'.
                string[] szVideoNames = graphicsDeviceName.Split(' ');
                for (int i = 0; i < szVideoNames.Length; i++)
                {
                    if (szVideoNames[i].StartsWith("GT", StringComparison.OrdinalIgnoreCase))
                    {
                        string szNum = szVideoNames[i + 1];
                        // The model token that follows decides the level. "1060" has four
                        // characters and gives level 2. "740" fails because its second digit is
                        // below '5', so the level stays 1. "750" and "960" give level 2. The loop
                        // stops at the first "GT" token either way.
                        if (szNum.Length <= 3 && (szNum[0] < '7' || szNum[1] < '5'))
                        {
                            break;
                        }
                        else
                        {
                            meshLevel = 2;
                            break;
                        }
                    }
                }
            }
        }

        //强制走菜谱
        DefaultProperty.RENDERMODEL = 3;
        // Only levels 1 and 2 can occur here. Each is persisted through MeshLevelInit, which
        // updates both the MeshLevel cache and the config entry.
        switch (meshLevel)
        {
            case 1:
                MeshLevelInit(1);
                break;
            case 2:
                MeshLevelInit(2);
                break;
        }
        // Persisting 1 makes Init skip this probe on later launches, as long as the config manager
        // saves the update.
        DefaultProperty.AppInitState = 1;
    }
    #endregion

    /// <summary>
    /// Keeps only the text after the last '/' and then after the last '.'. "Materials/Floor"
    /// reduces to "Floor", and a plain "Floor" is left unchanged. The result is matched by suffix
    /// against the floor, ceiling, wall and drop-ceiling defaults, in that order. The first match
    /// wins, and null is returned if none match. Reading those properties triggers their lazy
    /// loads.
    /// </summary>
    public static Material GetMaterial(string name)
    {
        int lastIndex = name.LastIndexOf('/');
        if(lastIndex >= 0)
            name = name.Substring(lastIndex + 1);
        lastIndex = name.LastIndexOf(".");
        if(lastIndex >= 0)
            name = name.Substring(lastIndex + 1);

        // EndsWith is a suffix test, so a short name such as "r" can match whichever default
        // material is checked first.
        if(FLOOR_MATERIAL.Name.EndsWith(name)) {
            return FLOOR_MATERIAL.material;
        }
        else if(CEILING_MATERIAL.Name.EndsWith(name)) {
            return CEILING_MATERIAL.material;
        }
        else if(WALL_MATERIAL.Name.EndsWith(name)) {
            return WALL_MATERIAL.material;
        }
        else if(DROPCEILING_MATERIAL.Name.EndsWith(name)) {
            return DROPCEILING_MATERIAL.material;
        }
        return null;
    }
    /// <summary>
    /// Caches one EmMaterial per resource name. A wrapper is cached even when Resources.Load found
    /// nothing, so the same missing name is not loaded again.
    /// </summary>
    static Dictionary<string, EmMaterial> m_dicDefaultMaterials = new Dictionary<string, EmMaterial>();
    public static EmMaterial GetDefaultMaterialFromResource(string name)
    {
        // A name that is already cached returns the same wrapper instance to every caller.
        if(m_dicDefaultMaterials.ContainsKey(name))
            return m_dicDefaultMaterials[name];
        EmMaterial mt = new EmMaterial(Resources.Load<Material>(name),"",name, "None");
        m_dicDefaultMaterials[name] = mt;
        return mt;
    }

    /// <summary>
    /// Material names recorded by the last SerializeIn. They stay null until a document has been
    /// read, and GetDefaultMaterial and SerializeOut depend on them.
    /// </summary>
    static string m_strFloorMaterial = null;
    static string m_strCeilMaterial = null;
    static string m_strWallMaterial = null;
    static string m_strAreaMaterial = null;
    static string m_strDropCeilingMaterial = null;
    /// <summary>
    /// Appends a "Default" element under the given parent. Its children are the floor height, wall
    /// thickness and four material nodes, written through DataMgr.XmlWrapper.
    /// </summary>
    public static void SerializeOut(System.Xml.XmlDocument doc, System.Xml.XmlNode parent)
    {
        System.Xml.XmlNode defaultNode = doc.CreateNode(System.Xml.XmlNodeType.Element, "Default", null);
        parent.AppendChild(defaultNode);

        // When the house's floor-material name is empty, the config default is written. Otherwise
        // the material loaded from m_strFloorMaterial is written: that is the name the last
        // SerializeIn recorded, not the current House value. The three lines below make the same
        // choice for ceiling, wall and drop ceiling.
        EmMaterial floorMaterial = string.IsNullOrEmpty(Sington<House>.Instance().FloorMaterial) ? DefaultProperty.FLOOR_MATERIAL : DefaultProperty.GetDefaultMaterialFromResource(m_strFloorMaterial);
        EmMaterial ceilMaterial = string.IsNullOrEmpty(Sington<House>.Instance().CeilMaterial) ? DefaultProperty.CEILING_MATERIAL : DefaultProperty.GetDefaultMaterialFromResource(m_strCeilMaterial);
        EmMaterial wallMaterial = string.IsNullOrEmpty(Sington<House>.Instance().WallMaterial) ? DefaultProperty.WALL_MATERIAL : DefaultProperty.GetDefaultMaterialFromResource(m_strWallMaterial);
        EmMaterial dropCeilingMaterial = string.IsNullOrEmpty(Sington<House>.Instance().DropCeilingMaterial) ? DefaultProperty.DROPCEILING_MATERIAL : DefaultProperty.GetDefaultMaterialFromResource(m_strDropCeilingMaterial);

        // Numbers are written with format "f3", so 2.8 becomes "2.800". The height comes from
        // MIN_FLOOR_HEIGHT, not from any per-house value.
        DataMgr.XmlWrapper.CreateNode(doc, defaultNode, "FloorHeight", MIN_FLOOR_HEIGHT.ToString("f3"));
        DataMgr.XmlWrapper.CreateNode(doc, defaultNode, "WallThickness", WALL_THICKNESS.ToString("f3"));
        DataMgr.XmlWrapper.CreateMaterialNode(doc, defaultNode, "FloorMaterial", floorMaterial);
        DataMgr.XmlWrapper.CreateMaterialNode(doc, defaultNode, "CeilMaterial", ceilMaterial);
        DataMgr.XmlWrapper.CreateMaterialNode(doc, defaultNode, "WallMaterial", wallMaterial);
        // The drop-ceiling material is written under the element name "AreaMaterial", which
        // SerializeIn falls back to when reading.
        DataMgr.XmlWrapper.CreateMaterialNode(doc, defaultNode, "AreaMaterial", dropCeilingMaterial);
    }

    /// <summary>
    /// Reads the four material elements and the drop-ceiling element. Each found element's "Name"
    /// value is recorded in a static field and copied to the matching House property. An element
    /// that is absent only logs a warning and leaves the earlier field and House value as they
    /// were. The return value is true whether or not any element was found.
    /// </summary>
    public static bool SerializeIn(System.Xml.XmlDocument doc, System.Xml.XmlNode defaultNode)
    {
        System.Xml.XmlNode floorNode = defaultNode.SelectSingleNode("FloorMaterial");
        if (floorNode != null)
        {
            // This static name is what SerializeOut and GetDefaultMaterial use later, so reading a
            // document changes their results.
            m_strFloorMaterial = DataMgr.XmlWrapper.GetNodeValue(floorNode, "Name");
            Sington<House>.Instance().FloorMaterial = m_strFloorMaterial;
        } else {
            Debug.LogWarning("默认材质：FloorMaterial 节点不存在");
        }
            
        System.Xml.XmlNode ceilNode = defaultNode.SelectSingleNode("CeilMaterial");
        if (ceilNode != null)
        {
            m_strCeilMaterial = DataMgr.XmlWrapper.GetNodeValue(ceilNode, "Name");
            Sington<House>.Instance().CeilMaterial = m_strCeilMaterial;
        }
        else
        {
            Debug.LogWarning("默认材质：CeilMaterial 节点不存在");
        }

        System.Xml.XmlNode wallNode = defaultNode.SelectSingleNode("WallMaterial");
        if (wallNode != null)
        {
            m_strWallMaterial = DataMgr.XmlWrapper.GetNodeValue(wallNode, "Name");
            Sington<House>.Instance().WallMaterial = m_strWallMaterial;
        }
        else
        {
            Debug.LogWarning("默认材质：WallMaterial 节点不存在");
        }

        System.Xml.XmlNode areaNode = defaultNode.SelectSingleNode("AreaMaterial");
        if (areaNode != null)
        {
            m_strAreaMaterial = DataMgr.XmlWrapper.GetNodeValue(areaNode, "Name");
            // The area name is stored separately, but because SerializeOut writes the drop-ceiling
            // material under "AreaMaterial", the same node usually also feeds the drop-ceiling
            // read below.
            Sington<House>.Instance().AreaMaterial = m_strAreaMaterial;
        }
        else
        {
            Debug.LogWarning("默认材质：AreaMaterial 节点不存在");
        }

        // Read from a "DropCeilingMaterial" node, or else from the "AreaMaterial" node, where
        // SerializeOut writes the drop-ceiling material.
        System.Xml.XmlNode dropCeilingNode = defaultNode.SelectSingleNode("DropCeilingMaterial") ?? areaNode;
        if (dropCeilingNode != null)
        {
            m_strDropCeilingMaterial = DataMgr.XmlWrapper.GetNodeValue(dropCeilingNode, "Name");
            Sington<House>.Instance().DropCeilingMaterial = m_strDropCeilingMaterial;
        }
        else
        {
            Debug.LogWarning("默认材质：DropCeilingMaterial 节点不存在");
        }            

        // Callers cannot tell from the result whether any element was found; only the warnings in
        // the log show it.
        return true;
    }
    /// <summary>
    /// Trims the name the same way GetMaterial does, then checks the floor, ceiling and wall names
    /// recorded by SerializeIn, in that order. As soon as a checked name is empty, it hands over to
    /// GetMaterial, skipping the checks after it. For example, with floor "Mat/Oak", no ceiling
    /// name, and a request for "Tile", the floor check fails and GetMaterial("Tile") decides.
    /// </summary>
    public static Material GetDefaultMaterial(string name)
    {
        int lastIndex = name.LastIndexOf('/');
        if (lastIndex >= 0)
            name = name.Substring(lastIndex + 1);
        lastIndex = name.LastIndexOf(".");
        if (lastIndex >= 0)
            name = name.Substring(lastIndex + 1);
        if (!string.IsNullOrEmpty(m_strFloorMaterial)) {
            if (m_strFloorMaterial.EndsWith(name)) {
                // A matching recorded name is loaded through the per-name cache, so repeated calls
                // share one wrapper.
                return GetDefaultMaterialFromResource(m_strFloorMaterial).material;
            }
        } else {
            return GetMaterial(name);
        }

        if (!string.IsNullOrEmpty(m_strCeilMaterial)) {
            if (m_strCeilMaterial.EndsWith(name)) {
                return GetDefaultMaterialFromResource(m_strCeilMaterial).material;
            }
        } else {
            return GetMaterial(name);
        }

        if (!string.IsNullOrEmpty(m_strWallMaterial)) {
            if (m_strWallMaterial.EndsWith(name)) {
                return GetDefaultMaterialFromResource(m_strWallMaterial).material;
            }
        } else {
            return GetMaterial(name);
        }

        // null is returned only when all three recorded names are set and none ends with the
        // requested name.
        return null;
    }

    #region LOGO
    /// <summary>
    /// The logo texture and its path are cached separately. The path is read from config while
    /// empty, and the texture is set only by LoadImg's callback.
    /// </summary>
    private static Texture2D s_LogoTex = null;
    private static string s_strLogoTex = null;


    /// <summary>
    /// 加载Logo图片
    /// </summary>
    public static void LoadLogoTex()
    {
        // The config path is queried again while it is empty, so calling LoadLogoTex again after a
        // missing entry retries the lookup.
        if (string.IsNullOrEmpty(s_strLogoTex))
        {
            s_strLogoTex = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "DefaultProperty", "LOGO_TEXTURE");
        }
        if (!string.IsNullOrEmpty(s_strLogoTex))
        {
            // The path is resolved under streaming assets. The callback stores the result only
            // when it is non-null, so a failed load leaves any earlier logo in place. The current
            // texture is passed as LoadImg's last argument.
            Sington<LoadImg>.Instance().LoadTexture(FilePathManager.GetStreamingAssetPath(s_strLogoTex), (path, textures, objs) =>
            {
                if (textures != null)
                {
                    s_LogoTex = textures;
                }
            }, s_LogoTex);
        }
    }
    /// <summary>
    /// Logo图片
    /// </summary>
    public static Texture2D LOGO_TEXTURE
    {
        get
        {
            // This only returns what the callback has stored; it never starts a load itself.
            return s_LogoTex;
        }
    }

    #endregion

    #region 异常处理

    //是否开启异常处理
    private static string s_strOpenExceptionHandling = "";
    /// <summary>
    /// Read from the ExceptionHandling group. Only the exact text "1" enables it, and any other
    /// non-empty value is cached as disabled without being re-read.
    /// </summary>
    public static bool OPEN_EXCEPTION_HANDLING
    {
        get
        {
            if (string.IsNullOrEmpty(s_strOpenExceptionHandling))
            {
                s_strOpenExceptionHandling = Sington<ConfigFileMgr>.Instance().GetValue("DefaultProperty", "ExceptionHandling", "OpenExceptionHandling");
            }
            return s_strOpenExceptionHandling.Equals("1");
        }
    }

    #endregion

}
}
