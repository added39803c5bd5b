/*
 * First state at startup. It binds the UI, menus and move-axis manager, then reads the app's
 * four-part version and sends it to the version-check URL through ThreadHelper.CreateUploader,
 * with PostCheckVersion registered for the reply. A failed local parse or a failed check shows a
 * message and quits. A required download offers to open the link and quits whether or not the user
 * accepts. Otherwise the state machine moves on to LoginState.
 */
using UnityEngine;
using MinoLix.Impl;
using System;
using MinoLix.Game;
using MinoLix.Game.Event;
using MinoLix.Manager.ConfigMgr;
using MinoLix.StatMgr;
using MinoLix.Tool;
using MinoLix.Utility;
using MinoLix.Game.RightMenu;
namespace MinoLix.Game.States
{
	internal class InitState:BaseState
	{
		public InitState()
		{

		}


		public override void Enter(BaseState PreState, object UserData)
		{
			base.Enter(PreState,UserData);
			Init();
			int major, minor, revision, inner;
			string appName = "";
			if(GetVersion(out major, out minor, out revision, out inner, out appName))
			{
				// Formats the version as major.minor.revision.inner, for example 2.3.0.15.
				string version = string.Format("{0}.{1}.{2}.{3}", major, minor, revision, inner);
				CheckVersionEvent evtCheckVersion = new CheckVersionEvent();
				// The listener is registered before the request starts, so the reply has a
				// handler.
				Sington<EventDispatcher>.Instance().RegistEventListener(evtCheckVersion, PostCheckVersion);
				ThreadHelper.CreateUploader<CheckVersion>(Sington<URLconfig>.Instance().CheckVersionUrl, appName, version, evtCheckVersion);
			}
			else
			{
				Win32Wrapper.ShowMessageBox("提示", "版本检查失败", MB_DialogType.MB_OK);
				OnConfirmExit();
			}
		}

		#region 本地
		private void Init()
		{
			Sington<UIHelper>.Instance().DoBindWork();
			Sington<RightMenuImplement>.Instance().InitMenus();
			Sington<MoveObjAxisManager>.Instance().Init();
		}
		#endregion

		#region 通信
		/// <summary>
		/// 请求服务器后，返回的事件
		/// </summary>
		/// <param name="eventBase"></param>
		private void PostCheckVersion(EventBase eventBase)
		{
			CheckVersionEvent evtCheckVersion = (CheckVersionEvent)eventBase;
			if(evtCheckVersion.IsCheckSuccess)
			{
				Debug.LogWarning(evtCheckVersion.VersionState);
				// Any state other than 100 or 1 shows the server's message and calls
				// Application.Quit.
				if (evtCheckVersion.VersionState != 100 && evtCheckVersion.VersionState != 1)
				{
					Debug.Log("维护 code : " + evtCheckVersion.VersionState);
					Win32Wrapper.ShowMessageBox("提示", evtCheckVersion.Msg, MB_DialogType.MB_OK);
					OnConfirmExit();
				} 



				if (evtCheckVersion.IsDownload)
				{

					// OK opens the download URL; cancel quits straight away.
					if (Win32Wrapper.ShowMessageBox("提示", "检测到有新版本，请先更新！", MB_DialogType.MB_OKCANCEL) == MB_DialogResult.IDOK)
						OnConfirmSuccess(evtCheckVersion.DownloadUrl);
					else
					{
						OnConfirmUnSuccess();
					}
				}
				else
                    GotoLogin();
                   
			}
			else
			{
				Win32Wrapper.ShowMessageBox("提示", "版本检测失败，请重启应用", MB_DialogType.MB_OK);
				OnConfirmUnSuccess();
			}
		}

		private void GotoLogin()
		{
			Sington<StateMgr>.Instance().GotoStateAsync(typeof(LoginState),null);
		}

		private void OnConfirmSuccess(string url)
		{
			try
			{
				// Browser failures are caught and reported, and the app quits in either case.
				Sington<WebBrowser>.Instance().Open(url);
			}
			catch
			{
				Win32Wrapper.ShowMessageBox("提示", "请求下载地址失败，请重新操作", MB_DialogType.MB_OK);
			}
			Application.Quit();
		}

		private void OnConfirmExit()
		{
			Application.Quit();
		}

		private void OnConfirmUnSuccess()
		{
			Application.Quit();
		}

		#region PRIVATE
		private bool GetVersion(out int major, out int minor, out int revision, out int inner, out string appName)
		{
			major = minor = revision = 0;
			inner = 0;
			appName = "";
			try
			{
				appName = Sington<UserHelper>.Instance().AppName;
				string verString = Sington<UserHelper>.Instance().AppVersion;
				string[] verArray = verString.Split(new char[] {'.'});
                if (verArray.Length != 4)
                {
					return false;
                }
				major = int.Parse(verArray[0]);
				minor = int.Parse(verArray[1]);
				revision = int.Parse(verArray[2]);
				inner = int.Parse(verArray[3]);
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				return false;
			}
			if (major >= 0 && minor >= 0 && revision >= 0 && inner > 0)
				return true;
			return false;
		}
		#endregion
		#endregion
	}
}
