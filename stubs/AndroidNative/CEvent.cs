// Stand-in for Android Native's CEvent: an event's name and data, handed to a DataEventHandlerFunction.
public class CEvent
{
    public string name { get; private set; }
    public object data { get; private set; }

    public CEvent(string name, object data) { this.name = name; this.data = data; }
}
