using UnityEngine;
using MinoLix.Game;

namespace MinoLix.Game
{
	public delegate void OnBspBuildComplete(BrushModel model, bool bSuccess);

	/// <summary>
	/// 编辑方式(添加，移动)
	/// </summary>
	public enum EStructure2DOperation
	{
		/// <summary>
		/// Add is 0, so a default field means Add; None is last.
		/// </summary>
		Add,       //添加
		Move,      //移动
		Selected,  //选择
		None       //无
	}
}
