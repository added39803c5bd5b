/*
 * Unity component that ties a GameObject and its Brush children to one native wgBSP model. Start
 * initializes the library and creates the native model with the space transform and V direction.
 * It then registers this component with a T mesh factory and a StandardPolyFactory. On every run
 * after the first, Start also hooks each child brush to the model and builds it. Brush events mark
 * the model dirty, Update rebuilds dirty models while playing, and OnDestroy removes the brushes
 * before releasing the native model.
 */
using System;

namespace wgModule.wgBSP
{
    using UnityEngine;

    public class TModel<T> : BaseModel where T : MeshFactory, new()
    {
        public bool isDirty
        {
            get
            {
                return m_bDirty;
            }
            set
            {
                m_bDirty = value;
            }
        }
        public bool isAutoBuild
        {
            get
            {
                return m_AutoBuild;
            }
            set
            {
                m_AutoBuild= value;
            }
        }
        public bool isToBuild { get; set; }

        [SerializeField]
        [HideInInspector]
        bool isFirstRun = true;
        [SerializeField]
        [HideInInspector]
        bool m_bDirty;
        [SerializeField]
        bool m_AutoBuild;

        void Start()
        {
            Debug.Log(GetInstanceID() + " is first run : " + isFirstRun);
            //Initialization
            LibraryInitializer<BSPStatic>.Instance().Init();
            //Registe model
            innerData = BSPStatic.ModelStart(wgSpace2UnityMatrix, (int)UnityVDirection);
            LibraryInitializer<BSPStatic>.Instance().PostInit(innerData, this, new T(), new StandardPolyFactory());
            if (isFirstRun)
                isFirstRun = false;
            else
            {
                //Add Observer && Build Brush
                var brushes = GetComponentsInChildren<Brush>(true);
                // Inactive brushes are included. Each brush gets the model handle before it
                // observes this model and builds.
                for (int i = 0; i < brushes.Length; i++)
                {
                    brushes[i].parentData = innerData;
                    brushes[i].AddObserver(this);
                    brushes[i].Build();
                }
            }
            Debug.Log(GetInstanceID() + " create model " + innerData.ToString());
        }
        void OnEditorUpdate()
        {
            if (isDirty)
            {
                // A rebuild needs the dirty flag plus either auto build or a one-off isToBuild
                // request. Both flags are cleared before ModelUpdate, so a request is used once.
                if (isAutoBuild || isToBuild)
                {
                    isToBuild = false;
                    isDirty = false;
                    BSPStatic.ModelUpdate(innerData);
                }
            }
        }
        void Update()
        {
            // Outside play mode Update returns here, so rebuilds happen only while playing.
            if (!Application.isPlaying)
                return;
            OnEditorUpdate();
        }

        private void OnDestroy()
        {
            var brushes = gameObject.GetComponentsInChildren<Brush>(true);
            if (brushes != null && brushes.Length > 0)
            {
                for (int i = 0; i < brushes.Length; i++)
                {
                    // The Brush components are destroyed, not their GameObjects, and all of them
                    // before the native model is released.
                    DestroyImmediate(brushes[i]);
                }
            }
            LibraryInitializer<BSPStatic>.Instance().Destroy(innerData);
            Debug.Log(GetInstanceID() + " destroy model " + innerData.ToString());
        }

        #region IObserver
        public override void OnNotify(object sender, MinoLix.ObservedEvent e)
        {
            // Other event types leave the model untouched, and the rebuild waits for the next
            // Update.
            if (e is BrushUpdated || e is BrushDeleted)
            {
                isDirty = true;
            }
        }
        #endregion


        public Brush AddBrush<B>(BrushType brushType, BuilderType builderType, string name = null) where B : Brush
        {
            if (string.IsNullOrEmpty(name))
            {
                name = BSPCommon.DefaultName(builderType);
            }
            Brush brush = new GameObject(name) { transform = { parent = transform } }.AddComponent<B>();
            brush.builderType = builderType;
            brush.brushType = brushType;
            return brush;
        }
        public Brush AddBrush<B>(BrushType brushType, string name = null) where B : Brush
        {
            // The name is set afterwards because the default comes from the component's
            // builderType, which can be read only once B has been added.
            GameObject brushObject = new GameObject(string.IsNullOrEmpty(name) ? "" : name);
            brushObject.transform.parent = transform;
            Brush brush = (Brush)brushObject.AddComponent<B>();
            if (string.IsNullOrEmpty(name))
            {
                brushObject.name = BSPCommon.DefaultName(brush.builderType);
            }
            brush.brushType = brushType;
            return brush;
        }
    }
}
