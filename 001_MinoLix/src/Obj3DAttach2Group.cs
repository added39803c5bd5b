using MinoLix;
/// <summary>
/// Sent by an object when it becomes a member of an object group (attached to it).
/// </summary>
public class Obj3DAttach2Group : ObservedEvent
{
}
