// Stand-in for NGUI's tweens (UITweener, TweenColor, TweenScale, TweenPosition, TweenRotation): play once from `from` to `to`.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    float mFactor;

    // Enables the tween; it plays on from its current factor toward the end.
    public void PlayForward() { enabled = true; }

    public void ResetToBeginning() { mFactor = 0f; Apply(0f); }

    // Each frame while enabled (so a tween enabled in a scene plays from the start on its own);
    // at the end: `to`, disabled, onFinished run once.
    protected void Update()
    {
        mFactor = duration > 0f ? mFactor + Time.deltaTime / duration : 1f;
        if (mFactor < 1f) { Apply(mFactor); return; }
        mFactor = 1f;
        Apply(1f);
        enabled = false;
        EventDelegate.Execute(onFinished);
    }

    protected abstract void Apply(float f);
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Apply(float f)
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.color = Color.Lerp(from, to, f);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = new Vector3(1f, 1f, 1f);
    public Vector3 to = new Vector3(1f, 1f, 1f);

    protected override void Apply(float f) { transform.localScale = from + (to - from) * f; }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float f) { transform.localPosition = from + (to - from) * f; }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float f) { transform.localRotation = Quaternion.Euler(from + (to - from) * f); }
}
