// Stand-in for NGUI's EventDelegate: a callback kept in a list (a button's onClick, a tween's onFinished).
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback mCallback;

    public EventDelegate(Callback callback) { mCallback = callback; }

    // Replaces the list's contents with the one callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = new EventDelegate(callback);
        if (list != null) { list.Clear(); list.Add(del); }
        return del;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate del = new EventDelegate(callback);
        if (list != null) list.Add(del);
        return del;
    }

    // Runs a copy of the list, so callbacks may re-wire it.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate del in list.ToArray())
            if (del != null && del.mCallback != null) del.mCallback();
    }
}
