/*
 * Picks the text colour for a HUD message.
 */
using MinoLix.SocketClient.Message;
using LitJson;
using UnityEngine;
namespace MinoLix.HUD
{
	public enum MessageColor
	{
		White,
		Black,
		Red,
		Blue,
		Green,
		Yellow
	}
}
