/*
 * Mirrors a Unity object as a brush in a native BSP model, reached through BSPStatic with two
 * handles: the brush's own and that of the parent BaseModel. On Start the brush takes the parent's
 * handle, registers the model as its only observer and builds its shape; it does nothing while no
 * BaseModel parent exists. Afterwards each update checks the builder type and a set of watched
 * values, pushes changes to the native side and notifies the model with BrushUpdated. Enable,
 * disable and destroy forward their state the same way.
 */
using MinoLix;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace wgModule.wgBSP
{
	[ExecuteInEditMode]
	public class Brush : MonoBehaviour, IObserved
	{
		internal System.IntPtr innerData { get; set; } = System.IntPtr.Zero;
		internal System.IntPtr parentData { get; set; } = System.IntPtr.Zero;

		/// <summary>
		/// A brush counts as usable only once PostInit has found a parent model handle; the native
		/// calls in the lifecycle methods are guarded by it.
		/// </summary>
		private bool isValid => this.parentData != System.IntPtr.Zero;

		public BrushType brushType
		{
			get
			{
				return this.m_BrushType;
			}
			set
			{
				this.m_BrushType = value;
			}
		}

		public BuilderType builderType
		{
			get
			{
				return m_BuilderType;
			}
			set
			{
				m_BuilderType = value;
			}
		}

		private void Awake()
		{
			this.Init();
		}

		protected virtual void Init()
		{
		}

		private void Start()
		{
			this.PostInit();
			this.Build();
		}

		private void PostInit()
		{
			// Cleared first, so without a BaseModel parent the brush stays invalid.
			parentData = System.IntPtr.Zero;

			if (transform.parent != null)
			{
				var model = transform.parent.GetComponent<BaseModel>();
				if (model != null)
				{
					parentData = model.innerData;
					AddObserver(model);
				}
			}
		}

		private void OnDestroy()
		{
			if (isValid)
			{
				BSPStatic.BrushOnDestroy(this.parentData, this.innerData);
				this.Notify(new BrushDeleted());
				Debug.Log("Brush destroy " + this.innerData.ToString());
			}
		}

		private void OnEnable()
		{
			if (isValid)
			{
				BSPStatic.BrushEnable(this.innerData, true);
				this.Notify(new BrushUpdated());
			}
		}

		private void OnDisable()
		{
			if (isValid)
			{
				BSPStatic.BrushEnable(this.innerData, false);
				this.Notify(new BrushUpdated());
			}
		}

		private void OnEditorUpdate()
		{
			if (!isValid)
				return;

			// A changed builder type rebuilds the whole native brush and skips the value checks
			// this round; CreateBuilder registers them again.
			if (builderType != m_Builder.builderType)
			{
				this.CreateBuilder();
				return;
			}

			bool hasChanged = false;
			for (int i = 0; i < cachedDatas.Count; i++)
			{
				// A false result from Test counts as a change; |= still calls Test on every entry
				// instead of stopping at the first change.
				hasChanged |= !cachedDatas[i].Test();
			}

			if (m_Builder.isDirty)
			{
				UpdateBuilder();
				hasChanged = true;
			}

			if (hasChanged)
				Notify(new BrushUpdated());
		}

		private void Update()
		{
			// Returns unless the application is playing, so these checks run from Update only in
			// play mode.
			if (Application.isPlaying == false)
				return;

			this.OnEditorUpdate();
		}

		private void CreateBuilder()
		{
			// The old native brush is removed before a new one is made, and the stored polygons
			// are cleared.
			BSPStatic.BrushOnDestroy(this.parentData, this.innerData);
			this.m_Builder = null;
			this.m_Polys.Clear();

			// A builder type without a case leaves m_Builder null, so no native brush is created.
			switch (this.builderType)
			{
				case BuilderType.Cube:
					this.m_Builder = new CubeBuilder();
					break;
				case BuilderType.PolygonalVolume:
					this.m_Builder = new PolygonalVolumeBuilder();
					break;
				case BuilderType.Cone:
					this.m_Builder = new ConeBuilder();
					break;
				case BuilderType.Cylinder:
					this.m_Builder = new CylinderBuilder();
					break;
				case BuilderType.Sphere:
					this.m_Builder = new SphereBuilder();
					break;
				case BuilderType.LinearStair:
					this.m_Builder = new LinearStairBuilder();
					break;
				case BuilderType.SpiralStair:
					this.m_Builder = new SpiralStairBuilder();
					break;
				case BuilderType.CurvedStair:
					this.m_Builder = new CurvedStairBuilder();
					break;
			}

			if (m_Builder != null)
			{
				// The sibling index gives the brush's position within the parent model. The brush
				// is created first so its data goes to the new handle, not the one just destroyed.
				this.innerData = BSPStatic.BrushCreate(this.parentData, base.transform.GetSiblingIndex(), (int)this.builderType, (int)this.brushType, this.gameObject.name);
				// Subclasses that return true have set up the builder themselves, so its data is
				// pushed as is; otherwise the builder's InitData runs with the parent handle.
				if (OnBuilderCreated())
				{
					m_Builder.ApplyData(parentData, innerData);
				}
				else
				{
					m_Builder.InitData(this.parentData);
				}

				Notify(new BrushUpdated());
				RegisterCached();
				m_Builder.RegisterCached();
				Debug.Log("Brush build " + this.innerData.ToString());
			}
		}

		protected T GetBuilder<T>() where T : Builder, new()
		{
			return m_Builder as T;
		}

		protected virtual bool OnBuilderCreated()
		{
			return false;
		}

		void UpdateBuilder()
		{
			m_Builder.ApplyData(parentData, innerData);
		}

		void RegisterCached()
		{
			// Cleared first so rebuilding does not register the same watchers twice.
			cachedDatas.Clear();
			// Four watchers: brush type, local scale, world rotation and world position, each with
			// a getter, a native setter and an equality test.
			cachedDatas.Add(new CachedData<BrushType>(
				() =>
				{
					return brushType;
				},
				(type) => { BSPStatic.BrushSetType(innerData, (int)type); },
				(left, right) => { return left == right; })
			);

			cachedDatas.Add(new CachedData<Vector3>(
				() =>
				{
					return transform.localScale;
				},
				(scale) => { BSPStatic.BrushSetScale(parentData, innerData, scale); },
				CachedData.DefaultEquals<Vector3>())
			);

			cachedDatas.Add(new CachedData<Quaternion>(
				() =>
				{
					return transform.rotation;
				},
				(rotation) => { BSPStatic.BrushSetRotation(parentData, innerData, rotation); },
				CachedData.DefaultEquals<Quaternion>())
			);

			cachedDatas.Add(new CachedData<Vector3>(
				() =>
				{
					return transform.position;
				},
				(position) => { BSPStatic.BrushSetPosition(parentData, innerData, position); },
				CachedData.DefaultEquals<Vector3>())
			);
		}

		public void Build()
		{
			if (isValid)
			{
				this.CreateBuilder();
			}
		}

		internal void AddPolygon(Vector3[] points, Vector3 normal, Vector2[] uvs, TexcoordMeatureType eType)
		{
			m_Polys.Add(new Polygon(points, normal, uvs, eType));
		}

		internal virtual bool OnPolygonCreated(string itemName, Vector3 normal, Vector3[] points, Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
		{
			return false;
		}

		private List<CachedData> cachedDatas = new List<CachedData>();

		[SerializeField]
		private BrushType m_BrushType = BrushType.Add;
		[SerializeField]
		private List<Polygon> m_Polys = new List<Polygon>();

		private IObserver uniqueObserver;
		[SerializeField]
		private BuilderType m_BuilderType;
		[SerializeField]
		private Builder m_Builder;

		public void AddObserver(IObserver observer)
		{
			// Only one observer is kept: a new one replaces the old, and RemoveObserver clears it
			// whatever is passed.
			uniqueObserver = observer;
		}

		public void RemoveObserver(IObserver observer)
		{
			uniqueObserver = null;
		}

		public void Notify(ObservedEvent e)
		{
			if (uniqueObserver != null)
				uniqueObserver.OnNotify(this, e);
		}
	}
}
