using MinoLix;
/// <summary>
/// Sent by an object when it leaves the object group it was a member of.
/// </summary>
public class Obj3DDetachFromGroup : ObservedEvent
{
}
