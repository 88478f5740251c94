// Stand-in for NGUI's UIToggle, UIInput, UIScrollView and UIPanel: the values the scripts read and set.
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    public bool value;
}

public class UIInput : MonoBehaviour
{
    public string value = "";
}

public class UIScrollView : MonoBehaviour
{
    public UIPanel panel { get { return GetComponent<UIPanel>(); } }
}

public class UIPanel : MonoBehaviour
{
    public Vector2 clipOffset;
}
