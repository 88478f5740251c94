// Stand-in for NGUI's NGUITools.SetActive and NGUIMath.WorldToLocalPoint.
using UnityEngine;

public static class NGUITools
{
    // As NGUI 3: activating also activates the children, recursively, when all of them are inactive;
    // deactivating sets only the object inactive.
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++)
            Activate(t.GetChild(i));
    }
}

public static class NGUIMath
{
    // worldPos in relativeTo's local space: offset from its position divided by its world scale
    // (the cameras are the same one here; rotation is ignored).
    public static Vector3 WorldToLocalPoint(Vector3 worldPos, Camera worldCam, Camera uiCam, Transform relativeTo)
    {
        if (relativeTo == null) return worldPos;
        Vector3 s = new Vector3(1f, 1f, 1f);
        for (Transform t = relativeTo; t != null; t = t.parent)
        {
            Vector3 l = t.localScale;
            s = new Vector3(s.x * l.x, s.y * l.y, s.z * l.z);
        }
        Vector3 p = relativeTo.position;
        return new Vector3(Div(worldPos.x - p.x, s.x), Div(worldPos.y - p.y, s.y), Div(worldPos.z - p.z, s.z));
    }

    static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
}
