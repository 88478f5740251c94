// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite, UITexture) and atlases (UIAtlas, UISpriteData): plain values, nothing drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public void SetDimensions(int w, int h) { width = w; height = h; }
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    public UISpriteData GetAtlasSprite() { return atlas == null ? null : atlas.GetSprite(spriteName); }
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public UISpriteData GetSprite(string name) { return spriteList.Find(s => s.name == name); }
}

public class UISpriteData
{
    public string name;
    public int width;
    public int height;
}
