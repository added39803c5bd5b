/*
 * Declares an action type deriving from ActionBase that adds no members of its own.
 */
using UnityEngine;
using System;
using MinoLix;
using MinoLix.Actions;
using MinoLix.Game;

namespace Assets.Scripts.Game.Action
{
	class LightScaleAction: ActionBase
	{
		
	}
}
