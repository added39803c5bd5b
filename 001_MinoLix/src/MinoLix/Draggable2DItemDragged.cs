/*
 * Empty ObservedEvent subclass; only its type tells it apart.
 */
using UnityEngine;
using MinoLix.EventsFramework;

namespace MinoLix
{
    public class Draggable2DItemDragged : ObservedEvent
    {
    }
}
