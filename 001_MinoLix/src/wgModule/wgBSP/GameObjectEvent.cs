/*
 * Marker events a Brush sends its model on change or destruction.
 */
using MinoLix;
using UnityEngine;

namespace wgModule.wgBSP
{
	internal class BrushUpdated : ObservedEvent { }

	internal class BrushDeleted : ObservedEvent { }
}
