// Stand-in for NGUI's UIButton: onClick run by Click() (what a tap does), isEnabled, and the state colours applied to the widget on its object.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);

    bool mEnabled = true;
    bool mInit;
    Color mDefault;

    // As NGUI, the default colour is the widget's colour until set.
    public Color defaultColor
    {
        get { Init(); return mDefault; }
        set { Init(); mDefault = value; ApplyColor(); }
    }

    public bool isEnabled
    {
        get { return mEnabled; }
        set { if (mEnabled == value) return; Init(); mEnabled = value; ApplyColor(); }
    }

    // A tap: runs onClick with current set, if the button is active, enabled and isEnabled.
    public bool Click()
    {
        if (!gameObject.activeInHierarchy || !enabled || !mEnabled) return false;
        UIButton prev = current;
        current = this;
        try { EventDelegate.Execute(onClick); }
        finally { current = prev; }
        return true;
    }

    void Init()
    {
        if (mInit) return;
        mInit = true;
        UIWidget w = GetComponent<UIWidget>();
        mDefault = w != null ? w.color : Color.white;
    }

    void ApplyColor()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color = mEnabled ? mDefault : disabledColor;
    }
}
