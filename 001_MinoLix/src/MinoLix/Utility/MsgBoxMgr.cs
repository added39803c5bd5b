using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Image = UnityEngine.UI.Image;
using MinoLix.Tool;
using MinoLix.Impl;
using MinoLix.Res;
using BooleanRT;
using MinoLix.UIMgr;
using MinoLix.Utility;

namespace MinoLix.Utility
{
    /// <summary>
    /// The results are not sequential: they are the Win32 MessageBox return codes (IDOK 1 up to
    /// IDCONTINUE 11), and a default (0) matches no member. In MB_DialogType below, the buttons,
    /// icons, default button and modality each occupy a separate hex digit and combine by OR across
    /// groups. Within one group OR mixes values, for example MB_OKCANCEL | MB_YESNO gives 5, which
    /// is MB_RETRYCANCEL. Names that share a value, such as MB_ICONSTOP and MB_ICONHAND (0x10), may
    /// print as either through ToString.
    /// </summary>
    public enum MB_DialogResult
    {
        /// <summary>
        /// / 出错
        /// </summary>
        ERROR = -1,
        /// <summary>
        /// / 终止
        /// </summary>
        IDABORT = 3,
        /// <summary>
        /// / 取消
        /// </summary>
        IDCANCEL = 2,
        /// <summary>
        /// / 继续
        /// </summary>
        IDCONTINUE = 11,
        /// <summary>
        /// / 忽略
        /// </summary>
        IDIGNORE = 5,
        /// <summary>
        /// / 否
        /// </summary>
        IDNO = 7,
        /// <summary>
        /// / 确定
        /// </summary>
        IDOK = 1,
        /// <summary>
        /// / 重试
        /// </summary>
        IDRETRY = 4,
        /// <summary>
        /// / 再试
        /// </summary>
        IDTRYAGAIN = 10,
        /// <summary>
        /// / 是
        /// </summary>
        IDYES = 6
    }

    //消息框按钮和图标定义的常量
    public enum MB_DialogType : long
    {
        ///AbortRetryIgnore消息框按钮终止、重试、忽略
        MB_ABORTRETRYIGNORE = 0x00000002L,
        ///CancelTryContinue的消息框按钮取消、重试、继续
        MB_CANCELTRYCONTINUE = 0x00000006L,
        ///MB_HELP帮助按钮
        MB_HELP = 0x00004000L,
        ///Ok的消息框按钮确定
        MB_OK = 0x00000000L,
        ///OkCancel的消息框按钮确定和取消
        MB_OKCANCEL = 0x00000001L,
        ///RetryCancel的消息框按钮重试和取消
        MB_RETRYCANCEL = 0x00000005L,
        ///YesNo消息框按钮是和否
        MB_YESNO = 0x00000004L,
        ///YesNoCancel消息框按钮是、否和取消
        MB_YESNOCANCEL = 0x00000003L,
        ///Icon图标惊叹号
        MB_ICONEXCLAMATION = 0x00000030L,
        ///Icon警告
        MB_ICONWARNING = 0x00000040L,
        ///Icon信息
        MB_ICONASTERISK = 0x00000040L,
        ///Icon问号
        MB_ICONQUESTION = 0x00000020L,
        ///Icon一个停止标志
        MB_ICONSTOP = 0x00000010L,
        ///Icon错误
        MB_ICONERROR = 0x00000010L,
        /// <summary>
        /// Icon一个停止标志
        /// </summary>
        MB_ICONHAND = 0x00000010L,
        ///按钮1 设置为默认按钮
        MB_DEFBUTTON1 = 0x00000000L,
        ///按钮2 设置为默认按钮
        MB_DEFBUTTON2 = 0x00000100L,
        ///按钮3 设置为默认按钮
        MB_DEFBUTTON3 = 0x00000200L,
        ///按钮4 设置为默认按钮
        MB_DEFBUTTON4 = 0x00000300L,
        /// <summary>
        /// 消息框是应用程序模式
        /// </summary>
        MB_APPLMODAL = 0x00000000L,
        /// <summary>
        /// 消息框系统模块
        /// </summary>
        MB_SYSTEMMODAL = 0x00001000L,
        /// <summary>
        /// 消息框任务模块
        /// </summary>
        MB_TASKMODAL = 0x00002000L
    }
}
