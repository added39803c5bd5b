/*
 * Base of the event classes, storing an event name and value; the default constructor names the
 * event after the derived type's full name and leaves the value null.
 */
namespace MinoLix.Game.Event
{
    public class EventBase
    {
        public EventBase()
        {
            //暂时用Type的名称代替事件名称
            sEventName = this.GetType().FullName;
        }
        public EventBase(object eventName, object ev)
        {
            eventValue = ev;
            sEventName = eventName;
        }

        protected object eventValue;
        protected object sEventName;

    }
}
