/*
 * Holds UI fonts and the blood bar atlas; each getter returns null until LoadResource has run, or
 * when its load fails.
 */
using UnityEngine;

public class UIRes : Singleton<UIRes>
{
	//bg font
	private Font _defaultFont;
	public Font defaultFont
	{
		get
		{
			return _defaultFont;
		}
	}

    private Font _zongyiFont;
    public Font zongyiFont
    {
        get
        {
            return _zongyiFont;
        }
    }

	private UIAtlas _bloodAtlas;
	public UIAtlas bloodAtlas
	{
		get
		{
			return _bloodAtlas;
		}
	}

	public void LoadResource()
	{
		_defaultFont = ResourceMgr.Load(UIDefine.DEFAULT_FONT_PATH) as Font;
		_zongyiFont = ResourceMgr.Load(UIDefine.ZONGYI_FONT_PATH) as Font;

		// The atlas is loaded as a GameObject and read from its UIAtlas component.
		GameObject go = ResourceMgr.Load(UIDefine.BLOODBAR_ATLASNAME) as GameObject;
		if(go != null)
		{
			_bloodAtlas = go.GetComponent<UIAtlas>();
		}
	}
}
