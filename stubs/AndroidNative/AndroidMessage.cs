// Stand-in for Android Native's AndroidMessage: the dialog is printed.
using UnityEngine;

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        Engine.Print("AndroidMessage " + title + ": " + message);
        return new AndroidMessage();
    }
}
