/*
 * Empty ObservedEvent subclasses that carry no data, so only the type tells events apart, for
 * example selection, move, owner update or load failure.
 */
using MinoLix;
public class Obj3DInstantiate : ObservedEvent
{
}
public class Obj3DMeshInited : ObservedEvent
{
}
public class Obj3DSelected : ObservedEvent
{
}
public class Obj3DUnselected : ObservedEvent
{
}
public class Obj3DMoved : ObservedEvent
{
}
public class Obj3DRotated : ObservedEvent
{
}
public class Obj3DScaled : ObservedEvent
{
}
// after owner changed
public class Obj3DUpdateOwner : ObservedEvent
{
}
public class Obj3DLoadFailed : ObservedEvent
{
}
