using MinoLix;
using MinoLix.Game;
using UnityEngine;

/// <summary>
/// The program's start component, on the first scene's start object. It takes the file paths
/// (FilePathManager.Init), makes the game loop
/// (MinoLix.Game.MainGameLoop) and runs its Init on Awake, then applies the saved settings
/// (DefaultProperty.Init, the saved window size); PostInit on Start, Tick every frame and OnExit
/// on quit; it hosts the coroutines of code that is not a MonoBehaviour, and holds the scene's special cameras
/// and sun.
/// </summary>
public partial class SystemManager : SingtonWithComponent<SystemManager>
{
    [SerializeField]
    private Camera m_MapCamera = null;
    [SerializeField]
    private Camera m_HouseTopCamera = null;
    [SerializeField]
    private Camera m_VisualShotCamera = null;
    /// <summary>
    /// The sun light object, switched with the level's lighting.
    /// </summary>
    public GameObject m_Sun = null;

    private BaseGameLoop m_GameLoop = null;
    private PerformanceLevel m_ePLevel = PerformanceLevel.PL_HIGH;

    /// <summary>
    /// Renders the 2D map into its texture; off until a map render switches it on.
    /// </summary>
    public Camera MapCamera { get { return m_MapCamera; } }
    /// <summary>
    /// Top view of the whole house, used for exports.
    /// </summary>
    public Camera HouseTopCamera { get { return m_HouseTopCamera; } }
    /// <summary>
    /// Takes the camera-angle shots of the render view.
    /// </summary>
    public Camera VisualShotCamera { get { return m_VisualShotCamera; } }

    /// <summary>
    /// The render quality chosen in the settings.
    /// </summary>
    public PerformanceLevel PLevel
    {
        get { return m_ePLevel; }
        set { m_ePLevel = value; }
    }

    public BaseGameLoop GetGameLoop()
    {
        return m_GameLoop;
    }

    /// <summary>
    /// Switches the 3D part of the per-frame drawing on or off and returns the previous setting,
    /// so a caller can put it back.
    /// </summary>
    public bool Enable3DRender(bool bEnable)
    {
        bool bOld = CameraRender.m_bRender3D;
        CameraRender.m_bRender3D = bEnable;
        return bOld;
    }

    /// <summary>
    /// Sets the callback drawn after each frame's overlays (null for none) and returns the one it
    /// replaces.
    /// </summary>
    public OnExtraRender SetExtraRender(OnExtraRender cb)
    {
        OnExtraRender old = CameraRender.m_cbExtraRender;
        CameraRender.m_cbExtraRender = cb;
        return old;
    }

    /// <summary>
    /// Makes the controllers of the scene's cameras (SystemManager.Cameras.cs), which register
    /// themselves with the CameraManager; nothing while that part is not built.
    /// </summary>
    partial void InitCameraCtrls();

    protected override void Awake()
    {
        base.Awake();
        // The splash's start (SplashLoad.LoadTexture) is the first commit's only caller of this:
        // the paths are taken before anything reads the streaming or persistent folders.
        MinoLix.FilePathMgr.FilePathManager.Init();
        m_GameLoop = new MainGameLoop();
        InitCameraCtrls();
        m_GameLoop.Init();
        DefaultProperty.Init();
        Sington<MinoLix.Tool.UIHelper>.Instance().InitResolution();
    }

    private void Start()
    {
        m_GameLoop.PostInit();
    }

    private void Update()
    {
        m_GameLoop.Tick(Time.deltaTime);
    }

    private void OnApplicationQuit()
    {
        m_GameLoop.OnExit();
    }
}
