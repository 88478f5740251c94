/// <summary>
/// Two callback types: one takes no arguments, the other receives a CEvent.
/// </summary>
public delegate void EventHandlerFunction();

public delegate void DataEventHandlerFunction(CEvent e);
