/*
 * Singleton registry and switch for right-click menus. InitMenus creates one instance of each menu
 * class keyed by ERightContentType. ShowMenu hides the current menu, looks up the requested one,
 * optionally retitles it and shows it with the given parameters. Only one menu is tracked as
 * current, and HideMenu hides it and clears the reference. InitMenus has to run before ShowMenu,
 * since an unregistered type finds no menu.
 */
using System;
using System.Collections.Generic;

namespace MinoLix.Game.RightMenu
{
	class RightMenuImplement : Sington<RightMenuImplement>
	{
		/// <summary>
		/// Not assigned in this class; its value comes from callers.
		/// </summary>
		public UnityEngine.Vector3 MousePosOnShow { get; set; }

		/// <summary>
		/// One menu instance per content type, created once and reused on every show.
		/// </summary>
		private Dictionary<ERightContentType, RightMenuContent> m_RightMenus = new Dictionary<ERightContentType, RightMenuContent>();
		private RightMenuContent m_CurrentMenu;

		/// <summary>
		/// Registering the same type twice throws, so InitMenus must run only once per instance.
		/// </summary>
		private void Register<T>(ERightContentType type, string strTitle = "") where T : RightMenuContent, new()
		{
			if (m_RightMenus.ContainsKey(type))
			{
				throw new Exception("[RightMenuImplement.Register] can not initialize two same type menus");
			}

			T t = new T();
			// Menus registered without a title get an empty string, which replaces the base class
			// default.
			t.SetTitle(strTitle);
			m_RightMenus[type] = t;
		}

		public void InitMenus()
		{
			this.Register<CommonDeleteMenu>(ERightContentType.Common);                                        //通用删除菜单
			this.Register<WallRightMenu>(ERightContentType.Wall2D, "墙");                                             //墙右击菜单 
			this.Register<Object3DRightMenu>(ERightContentType.Object3D);                                     //3D家具右击菜单
			this.Register<PanoramaCameraFlagRightMenu>(ERightContentType.CameraFlag, "全景相机");        //全景相机右击菜单
			this.Register<FloorTileRightMenu>(ERightContentType.FileTile);                                     //瓷砖右击菜单
			this.Register<WallFaceRightMenu>(ERightContentType.WallFace);                                     //装饰墙面右击菜单
			this.Register<DropCeilingRightMenu>(ERightContentType.DropCeiling);                              //装饰吊顶右击菜单
			this.Register<WallFaceAreaRightMenu>(ERightContentType.WallFaceArea);                               //装饰局部墙面右击菜单
			this.Register<WinDoor3DRightMenu>(ERightContentType.WinDoor3D);                              //3D门窗右击菜单
			this.Register<Windoor2DRightMenu>(ERightContentType.WinDoor2D); //2D门窗、空洞右击菜单
			this.Register<UploadCupRightMenu>(ERightContentType.UploadCup);                                 //底柜上传菜单
			this.Register<MultiSelectRightMenu>(ERightContentType.MultiMenu);                                            //多选互斥右击菜单
			this.Register<CupboardOpenCloseMenu>(ERightContentType.OpenClose);                         //底柜开关右击菜单
			this.Register<Light2DRightMenu>(ERightContentType.Light2D);                         //2D床头灯右击菜单
			this.Register<ObjectGroupRightMenu>(ERightContentType.ObjectGroup, "");						//组合的右击菜单
            this.Register<CeilingRightMenu>(ERightContentType.Ceiling, "");						//顶角线菜单
			this.Register<DropCeilingPreviewRightMenu>(ERightContentType.DropCeilingPreview3D, "");						//装饰吊顶预览右击菜单
			this.Register<FurnitureBlueBox3DRightMenu>(ERightContentType.FurnitureBlueBox3D);                             //全屋家具盒子右击菜单
			this.Register<FloorBlueBox3DRightMenu>(ERightContentType.FloorBlueBox3D);                             //地砖盒子右击菜单

		}

		public void ShowMenu(ERightContentType type, RightMenuParamter value, string title = null)
		{
			// The previous menu is hidden first, so only one menu is shown at a time.
			if (m_CurrentMenu != null)
			{
				m_CurrentMenu.Hide();
				m_CurrentMenu = null;
			}

			RightMenuContent content = null;
			// An unknown type leaves content null, so nothing is shown and m_CurrentMenu ends up
			// null.
			m_RightMenus.TryGetValue(type, out content);

			if(content != null)
			{
				// A null or empty title keeps the existing one; a given title is stored on the
				// shared instance and stays for later shows of that type.
				if (!string.IsNullOrEmpty(title))
				{
					content.SetTitle(title);
				}

				content.Show(value);
			}

			m_CurrentMenu = content;
		}

		/// <summary>
		/// Does nothing when no menu is current.
		/// </summary>
		public void HideMenu()
		{
			if (m_CurrentMenu != null)
			{
				m_CurrentMenu.Hide();
				m_CurrentMenu = null;
			}
		}
	}
}
