/*
 * Four empty ObservedEvent subclasses with only default constructors; since they carry no fields,
 * an observer can tell them apart only by their runtime type.
 */
using PritaDex.Utility;
using UnityEngine;

namespace MinoLix.Game
{
    public class UnrealSunColorEvent : ObservedEvent
    {
        public UnrealSunColorEvent() { }
    }
    public class UnrealSunIntensityEvent : ObservedEvent
    {
        public UnrealSunIntensityEvent() { }
    }
    public class UnrealSunAngleXEvent : ObservedEvent
    {
        public UnrealSunAngleXEvent() { }
    }
    public class UnrealSunAngleYEvent : ObservedEvent
    {
        public UnrealSunAngleYEvent() { }
    }
}
