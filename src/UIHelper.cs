/*
 * Static helpers let Lua scripts create, lay out and change NGUI widgets, and forward NGUI input
 * events back into Lua. Each Bind* method wraps a numeric Lua handle in a C# delegate or callback
 * that calls LuaFunSet.FireUIEvent with that handle and any event data. The Add* methods read the
 * parent's size and depth from a UIPanel or UIWidget and place the new child relative to the
 * parent's top-left corner. Small integer codes from Lua are turned into NGUI enums by the Get*
 * mapping methods. The remaining setters and getters find one component on a GameObject and
 * quietly do nothing, or return a default, when the object or component is absent.
 */
using System;
using UnityEngine;
using LuaInterface;

public static class UIHelper
{
    // Label默认的行间距
    private static int DEFAULT_LABEL_SPACING_Y = 5;

    /// <summary>
    /// Splits str into one-character pieces, except that a run from "{" to the next "}" stays as
    /// one piece, and writes them into t at Lua-style indices starting at 1. For example, "a{b}c"
    /// gives t[1]="a", t[2]="{b}", t[3]="c". An empty string writes nothing, and entries already in
    /// t past the last written index are left in place.
    /// </summary>
    public static void SplitRichText(string str, LuaTable t)
    {
        if (t == null)
        {
            Debug.LogError("SplitRichText LuaTable is null");
            return;
        }
        int startIndex = 0;
        int index = 1;
        while (startIndex < str.Length)
        {
            string tmp = str.Substring(startIndex, 1);
            if (tmp == "{")
            {
                // IndexOf searches from the "{" itself, so endIndex is the first "}" after it.
                int endIndex = str.IndexOf("}",startIndex);
                // With no closing brace, the "{" becomes a piece on its own and scanning goes on
                // from the next character. For example, "a{b" gives "a", "{", "b".
                if (endIndex < 0) { endIndex = startIndex; }
                tmp = str.Substring(startIndex, endIndex - startIndex + 1);
                startIndex = endIndex + 1;
            }
            else
            {
                startIndex = startIndex + 1;
            }
            t[index] =tmp;
            index = index + 1;
        }
    }

    public static Vector2 GetTextPrintedSize(string str, int width,int height,int fontSize)
    {
        return LabelHelper.GetTextPrintedSize(str, width, height, fontSize);
    }

    /// <summary>
    /// Replaces any finish callbacks already on the tween, so after this call only lf is fired when
    /// the tween ends.
    /// </summary>
    public static void BindTweenCallback(UITweener tween,double lf)
    {
        EventDelegate.Callback cb = delegate()
        {
            LuaFunSet.FireUIEvent(lf);
        };
        EventDelegate ed = new EventDelegate(cb);
        tween.onFinished.Clear();
        EventDelegate.Add(tween.onFinished, ed);
    }

    public static void ClearTweenCallback(UITweener tween)
    {
        if (tween != null)
        {
            tween.onFinished.Clear();
        }
    }

    /// <summary>
    /// Sets onClick rather than adding to it, so a second call on the same object replaces the
    /// earlier Lua handler.
    /// </summary>
    public static void BindClickEvent(GameObject go,double  lua)
    {
        if (go != null)
        {
            UIEventListener.Get(go).onClick = delegate(GameObject o)
            {
                LuaFunSet.FireUIEvent(lua);
            };
        }
        else
        {
            Debug.LogWarning("UIHelper::BindClickEvent go=nil!");
        } 
    }

    /// <summary>
    /// Sets onDrag rather than adding to it, and passes the drag delta from NGUI on to Lua with the
    /// handle.
    /// </summary>
    public static void BindDragEvent(GameObject go, double lua)
    {
        if (go != null)
        {
            UIEventListener.Get(go).onDrag = delegate(GameObject o, Vector2 delta)
            {
                LuaFunSet.FireUIEvent(lua, delta);
            };
        }
        else
        {
            Debug.LogWarning("UIHelper::BindDragEvent go=nil!");
        }
    }

    /// <summary>
    /// Stores the Lua handle on the scroll view itself, for the scroll view to use when a drag
    /// begins. Nothing is stored, and nothing is logged, if go has no UIScrollView.
    /// </summary>
    public static void BindScrollViewDragBegin(GameObject go, double lua)
    {
        if (go != null)
        {
            UIScrollView sv = go.GetComponent<UIScrollView>();
            if (sv != null)
            {
                sv.dragBeginFunc = lua;
            }
        }
    }

    /// <summary>
    /// Same as BindScrollViewDragBegin, but fills the drag-end slot.
    /// </summary>
    public static void BindScrollViewDragEnd(GameObject go, double lua)
    {
        if (go != null)
        {
            UIScrollView sv = go.GetComponent<UIScrollView>();
            if (sv != null)
            {
                sv.dragEndFunc = lua;
            }
        }
    }

    /// <summary>
    /// Lua gets the press state and the pointer position in world space, not in screen pixels.
    /// </summary>
    public static void BindPressEvent(GameObject go, double luaFun)
    {
        if(go != null)
        {
            UIEventListener.Get(go).onPress = delegate(GameObject o, bool state)
            {
				float posX = 0;
				float posY = 0;
				// The first touch takes priority. The mouse position is used only when there is no
				// touch, for example in the editor or on desktop.
				if(Input.touchCount > 0){
					Touch t = Input.GetTouch(0);
					posX = t.position.x;
					posY = t.position.y;
				}else{
					posX = Input.mousePosition.x;
					posY = Input.mousePosition.y;
				}
				// Screen coordinates go through the camera that NGUI is handling the event with. A
				// z of 0 is passed for the depth.
				Vector3 vec = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(posX,posY,0));
                LuaFunSet.FireUIEvent(luaFun, state, vec.x, vec.y);
            };
        }
        else
        {
            Debug.LogWarning("UIHelper::BindPressEvent go=nil!");
        }
    }

    /// <summary>
    /// Clicks and drags can come through UIEventListener, but this uses a UIEventTrigger, reusing
    /// one already on the object or adding one. It binds two Lua handles: touch gets the world
    /// position of the press, and release gets no arguments.
    /// </summary>
    public static void BindTouchEvent(GameObject go,double touch, double release)
    {
        if (go != null)
        {
            UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<UIEventTrigger>();
            }
            //绑定touch
            EventDelegate.Callback cbTouch = delegate()
            {
				float posX = 0;
				float posY = 0;
				if(Input.touchCount > 0){
					Touch t = Input.GetTouch(0);
					posX = t.position.x;
					posY = t.position.y;
				}else{
					posX = Input.mousePosition.x;
					posY = Input.mousePosition.y;
				}
				Vector3 vec = UICamera.currentCamera.ScreenToWorldPoint(new Vector3(posX, posY, 0));
				LuaFunSet.FireUIEvent(touch, vec.x, vec.y);
			};
            EventDelegate edTouch = new EventDelegate(cbTouch);

            //绑定touch release
			EventDelegate.Callback cbRelease = delegate()
            {
                LuaFunSet.FireUIEvent(release);
            };

            EventDelegate edRelease = new EventDelegate(cbRelease);

            // Clearing before adding means calling this again replaces both handlers instead of
            // adding to them.
            trigger.onPress.Clear();
            trigger.onPress.Add(edTouch);

            trigger.onRelease.Clear();
            trigger.onRelease.Add(edRelease);

        }
    }

    /// <summary>
    /// Overload of BindDragEvent with two Lua handles, bound to the trigger's drag-over and
    /// drag-out lists. Neither event passes any data to Lua.
    /// </summary>
    public static void BindDragEvent(GameObject go, double dragOver, double dragOut)
    {
        if (go != null)
        {
            UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<UIEventTrigger>();
            }

            //绑定onDragOver
            EventDelegate.Callback cbOver = delegate()
            {
                LuaFunSet.FireUIEvent(dragOver);
            };
            EventDelegate edOver = new EventDelegate(cbOver);

            //绑定onDragOut
            EventDelegate.Callback cbOut = delegate()
            {
                LuaFunSet.FireUIEvent(dragOut);
            };
            EventDelegate edOut = new EventDelegate(cbOut);

            trigger.onDragOver.Clear();
            trigger.onDragOver.Add(edOver);

            trigger.onDragOut.Clear();
            trigger.onDragOut.Add(edOut);
        }
    }

    /// <summary>
    /// Uses UIEventTrigger.onClick, which is separate from the UIEventListener.onClick slot set by
    /// BindClickEvent. An object can have both bound.
    /// </summary>
    public static void BindTapEvent(GameObject go, double tap)
    {
        if (go != null)
        {
            UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
            if (trigger == null)
            {
                trigger = go.AddComponent<UIEventTrigger>();
            }
            //绑定click
            EventDelegate.Callback cbTouch = delegate()
            {
                LuaFunSet.FireUIEvent(tap);
            };
            EventDelegate edTouch = new EventDelegate(cbTouch);

            trigger.onClick.Clear();
            trigger.onClick.Add(edTouch);
        }
    }


    /// <summary>
    /// The new value is read from UIToggle.current inside the callback, because onChange callbacks
    /// take no arguments. If go has no UIToggle, nothing is bound.
    /// </summary>
    public static void BindToggleChangeEvent(GameObject go, double change)
    {
        if (go != null)
        {
            UIToggle toggle = go.GetComponent<UIToggle>();
            if (toggle == null)
            {
                return;
            }
            EventDelegate.Callback cb = delegate()
            {
                bool val = UIToggle.current.value;
                LuaFunSet.FireUIEvent(change, val);
            };
            EventDelegate ed = new EventDelegate(cb);
            EventDelegate.Add(toggle.onChange, ed);
        }
    }

    /// <summary>
    /// Turns a Lua integer code into a text alignment: 0 Automatic, 1 Center, 2 Left, 3 Right, 4
    /// Justified. Any other value gives Left.
    /// </summary>
    public static NGUIText.Alignment GetAlignment(int type)
    {
        switch (type)
        {
            case 0:
                return NGUIText.Alignment.Automatic;
            case 1:
                return NGUIText.Alignment.Center;
            case 2:
                return NGUIText.Alignment.Left;
            case 3:
                return NGUIText.Alignment.Right;
            case 4:
                return NGUIText.Alignment.Justified;
            default:
                return NGUIText.Alignment.Left;
        }
    }

    /// <summary>
    /// Codes 0 to 4 give Simple, Sliced, Advanced, Filled and Tiled. Out-of-range codes give
    /// Simple.
    /// </summary>
    public static UIBasicSprite.Type GetSpriteType(int type)
    {
        switch (type)
        {
            case 0:
                return UIBasicSprite.Type.Simple;
            case 1:
                return UIBasicSprite.Type.Sliced;
            case 2:
                return UIBasicSprite.Type.Advanced;
            case 3:
                return UIBasicSprite.Type.Filled;
            case 4:
                return UIBasicSprite.Type.Tiled;
            default:
                return UIBasicSprite.Type.Simple;
        }
    }

    /// <summary>
    /// Only six pivots can be reached from Lua. For example, code 3 gives TopLeft. Any code outside
    /// 0 to 5 gives Center.
    /// </summary>
    public static UIWidget.Pivot GetPivot(int type)
    {
        switch (type)
        {
            case 0:
                return UIWidget.Pivot.Center;
            case 1:
                return UIWidget.Pivot.BottomLeft;
            case 2:
                return UIWidget.Pivot.BottomRight;
            case 3:
                return UIWidget.Pivot.TopLeft;
            case 4:
                return UIWidget.Pivot.TopRight;
            case 5:
                return UIWidget.Pivot.Left;
            default:
                return UIWidget.Pivot.Center;
        }
    }

    /// <summary>
    /// Only two overflow modes are mapped: 1 gives ClampContent, and every other value gives
    /// ShrinkContent.
    /// </summary>
    public static UILabel.Overflow GetOverflow(int type)
    {
        switch (type)
        {
            case 0:
                return UILabel.Overflow.ShrinkContent;
            case 1:
                return UILabel.Overflow.ClampContent;
            default:
                return UILabel.Overflow.ShrinkContent;
        }
    }

    /// <summary>
    /// A UIPanel is checked first and its view size is used. A UIWidget is used only if there is no
    /// panel. With neither component, or a null parent, the size is (0,0), so positions made from
    /// it are not shifted.
    /// </summary>
    public static Vector2 GetParentSize(GameObject parent)
    {
        if (parent != null)
        {
            UIPanel panel = parent.GetComponent<UIPanel>();
            if (panel != null)
            {
                Vector2 panelSize = panel.GetViewSize();
                return panelSize;
            }
            else
            {
                UIWidget widget = parent.GetComponent<UIWidget>();
                if (widget != null)
                {
                    Vector2 widgetSize = widget.localSize;
                    return widgetSize;
                }
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Puts the widget's local x at the parent's right edge minus the widget's width. For example,
    /// a parent 400 wide and a widget 100 wide give x = -100 + 200 = 100. The local y is y below
    /// the parent's top edge, with y normally negative going down.
    /// </summary>
    public static void Right(GameObject parent, UIWidget widget, int y)
    {
        Vector2 size = widget.localSize;
        Vector2 parentSize = GetParentSize(parent);
        widget.transform.localPosition = new Vector3(-size.x + parentSize.x / 2, y + parentSize.y / 2, 0);
    }

    /// <summary>
    /// The horizontal centre does not depend on the parent's width: x = -width/2 centres a widget
    /// whose pivot is on its left edge. The vertical placement uses the parent's top edge, the same
    /// way as Right.
    /// </summary>
    public static void Center(GameObject parent, UIWidget widget, int y)
    {
        Vector2 size = widget.localSize;
        Vector2 parentSize = GetParentSize(parent);
        widget.transform.localPosition = new Vector3(-size.x / 2, y + parentSize.y / 2, 0);
    }

    /// <summary>
    /// Unlike the other Center overload, x is left at 0. y is shifted down by half the widget's
    /// height, which centres a widget whose pivot is in its middle on the line y below the parent's
    /// top. For example, parent height 300, widget height 40 and y = -10 give -10 + 150 - 20 = 120.
    /// </summary>
    public static void Center(GameObject parent, GameObject prefab, int y)
    {
        UIWidget widget = prefab.GetComponent<UIWidget>();
        if (widget == null)
        {
            Debug.LogWarning("The prefab widget does not exist");
            return;
        }
        Vector2 size = widget.localSize;
        Vector2 parentSize = GetParentSize(parent);
        widget.transform.localPosition = new Vector3(0, y + parentSize.y / 2 - size.y / 2, 0);
    }

    /// <summary>
    /// Creates a UILabel under parent, then shrinks it to the size of its printed text. isPanel ==
    /// 1 reads the size and depth from the parent's UIPanel, and any other value reads them from
    /// its UIWidget. Returns null if the parent or the chosen component is missing.
    /// </summary>
    public static UILabel AddLabel(GameObject parent, int fontType,string text, float x, float y,int w,int h,int size,float r,float g,float b,int alignType, int depth, int isPanel, int anchor, int overflowMethod)
    {
        if (parent == null)
        {
            return null;
        }

        UILabel label = null;
        Vector2 parentSize = Vector2.zero;
        int parentDepth = 0;

        if (isPanel == 1)
        {
            UIPanel panel = parent.GetComponent<UIPanel>();
            if (panel == null)
            {
                Debug.LogWarning("parent not found panel");
                return null;
            }
            parentSize = panel.GetViewSize();
            parentDepth = panel.depth;
        }
        else
        {
            UIWidget widget = parent.GetComponent<UIWidget>();
            if (widget == null)
            {
                Debug.LogWarning("parent not found widget");
                return null;
            }
            parentSize = widget.localSize;
            parentDepth = widget.depth;
        }

        // The label is created before the font, size and text are set, so every property below
        // applies to this new widget.
        label = NGUITools.AddWidget<UILabel>(parent);

        //设置字体
        if (fontType == 0)
        {
            Font font = ResourceMgr.Load(UIDefine.DEFAULT_FONT_PATH) as Font;
            label.trueTypeFont = font;
        }
        else
        {
            Font font = ResourceMgr.Load(UIDefine.ZONGYI_FONT_PATH) as Font;
            label.trueTypeFont = font;
        }

        label.pivot = GetPivot(anchor);
        label.fontSize = size;
        // A width or height of 0 means "use the parent's size". The size set here is the box the
        // text is laid out in, and the label is resized from the printed result two lines later.
        if (h == 0) { h = (int)parentSize.y; }
        if (w == 0) { w = (int)parentSize.x; }
        label.SetDimensions(w, h);
        label.overflowMethod = GetOverflow(overflowMethod);
        label.alignment = GetAlignment(alignType);
        label.color = new Color(r, g, b);
        label.keepCrispWhenShrunk = UILabel.Crispness.Never;
        // Depth is taken relative to the parent, so depth 0 still draws one step above the parent.
        // For example, parent depth 10 and depth 2 give 13.
        label.depth = parentDepth + 1 + depth;
        label.text = text;
        label.spacingY = DEFAULT_LABEL_SPACING_Y;
        // Measured after the text, font and spacing are set. The printed size is rounded up, so a
        // text 120.3 by 22.1 leaves a label 121 by 23.
        label.SetDimensions((int)Math.Ceiling(label.printedSize.x), (int)Math.Ceiling(label.printedSize.y));
        // Converts (x, y), measured from the parent's top-left corner, into local coordinates
        // around the parent's centre. For example, a parent 400 by 300 with x = 10 and y = -20
        // gives (-190, 130).
        label.transform.localPosition = new Vector3(x - parentSize.x / 2, y + parentSize.y / 2, 0);

        return label;
    }

    /// <summary>
    /// Clones the prefab named by atlasPrefab under parent and configures the UISprite it must
    /// carry. The pivot, size, sprite, type, depth, alpha and top-left-based position are set in
    /// the same way as in AddLabel. The size is taken as given, and a width or height of 0 is not
    /// replaced by the parent's size.
    /// </summary>
    public static UISprite AddSprite(GameObject parent, string atlasPrefab, String spriteName, float x, float y, int w, int h, int type, int depth, int isPanel, int anchor,float alpha)
    {
        if (parent == null)
        {
            return null;
        }

        Vector2 parentSize = Vector2.zero;
        int parentDepth = 0;

        if (isPanel == 1)
        {
            UIPanel panel = parent.GetComponent<UIPanel>();
            if (panel == null)
            {
                Debug.LogWarning("AddSprite: Parent not found panel");
                return null;
            }
            parentSize = panel.GetViewSize();
            parentDepth = panel.depth;
        }
        else
        {
            UIWidget widget = parent.GetComponent<UIWidget>();
            if (widget == null)
            {
                Debug.LogWarning("AddSprite: Parent not found widget");
                return null;
            }
            parentSize = widget.localSize;
            parentDepth = widget.depth;
        }

        // A load failure is caught here. If the prefab loads but has no UISprite, the check
        // further down returns null.
        GameObject atlasPrefabObj = (GameObject)ResourceMgr.Load(atlasPrefab);
        if (atlasPrefabObj == null)
        {
            Debug.LogWarning(String.Format("AddSprite: {0} load fail!", atlasPrefab));
            return null;
        }

        GameObject spriteObject = NGUITools.AddChild(parent, atlasPrefabObj);
        UISprite sprite = spriteObject.GetComponent<UISprite>();
        if (sprite == null)
        {
            Debug.LogWarning("AddSprite: UISprite Component not found");
            return null;
        }

        sprite.pivot = GetPivot(anchor);
        sprite.SetDimensions(w, h);
        sprite.spriteName = spriteName;
        sprite.type = GetSpriteType(type);
        sprite.depth = parentDepth + 1 + depth;
        sprite.alpha = alpha;
        spriteObject.transform.localPosition = new Vector3(x - parentSize.x / 2, y + parentSize.y / 2, 0);

        return sprite;
    }

    /// <summary>
    /// Clones the common texture prefab, assigns the texture loaded from iconName, and places it
    /// like AddSprite. Returns the new GameObject rather than the UITexture component.
    /// </summary>
    public static GameObject AddTexture(GameObject parent, string iconName, float x, float y, int w, int h, int depth,int isPanel,int anchor,float alpha)
    {
        if (parent == null)
        {
            return null;
        }
        Vector2 parentSize = Vector2.zero;
        int parentDepth = 0;
        if (isPanel == 1)
        {
            UIPanel panel = parent.GetComponent<UIPanel>();
            if (panel == null)
            {
                Debug.LogWarning("parent not found panel");
                return null;
            }
            parentSize = panel.GetViewSize();
            parentDepth = panel.depth;
        }
        else
        {
            UIWidget widget = parent.GetComponent<UIWidget>();
            if (widget == null)
            {
                Debug.LogWarning("parent not found widget");
                return null;
            }
            parentSize = widget.localSize;
            parentDepth = widget.depth;
        }

        GameObject go = (GameObject)ResourceMgr.Load(UIDefine.COMMON_TEXTURE_PREFAB);
        GameObject goTexture = NGUITools.AddChild(parent, go);
        UITexture texture = goTexture.GetComponent<UITexture>();
        if (texture == null)
        {
            Debug.LogWarning("uiTexture not found");
            return null;
        }

        // If iconName does not load as a Texture, the "as" cast gives null and the widget has no
        // texture. No warning is logged.
        texture.mainTexture = ResourceMgr.Load(iconName) as Texture;
        texture.pivot = GetPivot(anchor);
        texture.SetDimensions(w, h);
        texture.depth = parentDepth + 1 + depth;
        texture.alpha = alpha;
        texture.transform.localPosition = new Vector3(x - parentSize.x / 2, y + parentSize.y / 2, 0);

        return goTexture;
    }

    /// <summary>
    /// Unlike the other Add* methods, (x, y) is the top-left corner of a w by h box, and the
    /// child's origin is put at the box's centre. For example, parent 400 by 300, x = 20, y = -10,
    /// w = 100 and h = 50 give (-130, 115). No depth is set.
    /// </summary>
    public static GameObject AddPrefab(GameObject parent, string prefabName,int x, int y, int w, int h,int isPanel)
    {
        GameObject go = (GameObject)ResourceMgr.Load(prefabName);
        if (go == null)
        {
            Debug.Log("Can't find prefab = " + prefabName);
            return null;
        }
        GameObject goChild = NGUITools.AddChild(parent, go);
        Vector2 parentSize = Vector2.zero;
        if (isPanel == 1)
        {
            UIPanel panel = parent.GetComponent<UIPanel>();
            if (panel == null)
            {
                Debug.LogWarning("parent not found panel");
                return null;
            }
            parentSize = panel.GetViewSize();
        }
        else
        {
            UIWidget widget = parent.GetComponent<UIWidget>();
            if (widget == null)
            {
                Debug.LogWarning("parent not found widget");
                return null;
            }
            parentSize = widget.localSize;
        }
        // Dividing by 2f keeps half-pixel offsets when w or h is odd, which integer division would
        // drop.
        goChild.transform.localPosition = new Vector3(x + w / 2f - parentSize.x / 2, y - h / 2f + parentSize.y / 2, 0);
        return goChild;
    }

    /// <summary>
    /// 判断是否是UI系统根节点
    /// </summary>
    private static bool IsSystemUIObj(GameObject obj)
    {
        // A name counts as a system root only if it is longer than two characters, starts with "_"
        // and has no lowercase letters. For example, "_ABC" matches, while "_Abc" and "_A" do not.
        if (obj.name.Length > 2 && obj.name[0] == '_')
        {
            String name = obj.name.ToUpper();
            if (name == obj.name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 清空所有逻辑UI控件
    /// </summary>
    public static void ClearAllLogicUI()
    {
        // Every child of the UI root is destroyed except those that IsSystemUIObj treats as system
        // roots.
        GameObject go_root = GameObject.Find("_ROOT/_UI_ROOT");
        int childCount = go_root.transform.childCount;
        // Children are visited from the last index down to the first, so a removal at index i
        // never changes the index of a child not yet visited.
        for (int i = childCount - 1; i >= 0; --i)
        {
            if (go_root.transform == null)
                continue;
            GameObject child = go_root.transform.GetChild(i).gameObject;
            if (child == null)
                continue;
            if (IsSystemUIObj(child))
                continue;
            GameObject.Destroy(child);
        }

    }


    /// <summary>
    /// 设置UI摄像机的可视性
    /// </summary>
    /// <param name="visible"></param>
    public static void SetUICameraVisible(bool visible)
    {
        // Only turns rendering of the camera for the NGUI layer on or off. The widgets themselves
        // are not changed.
        Camera camera = NGUITools.FindCameraForLayer(LayersDefine.Ngui);
        if (camera == null)
        {
            return;
        }
        camera.enabled = visible;
    }

	/// <summary>
	/// 设置UITabSelectButton.cs脚本是否启用
	/// </summary>
	/// <param name="obj">Object.</param>
	public static void SetTabButtonEnable(GameObject obj, bool enable)
	{
		if(obj == null)
		{
			return;
		}
		UITabSelectButton button = obj.GetComponent<UITabSelectButton>();
		if(button == null)
		{
			return;
		}
		// Turning the component off stops its script callbacks. The tab's current look is kept.
		button.enabled = enable;
    }


    /// <summary>
    /// 设置UITabSelectButton的选中状态(只对UITabSelectButton两种状态选中和非选中管用，三种标签类型无效)
    /// </summary>
    /// <param name="obj">Object.</param>
    public static void SetTabButtonSelect(GameObject obj, bool sel)
    {
        if (obj == null)
        {
            return;
        }
        UITabSelectButton button = obj.GetComponent<UITabSelectButton>();
        if (button == null)
        {
            return;
        }
        // Sets isSelected directly and does not go through a click.
        button.isSelected = sel;
    }


    /// <summary>
    /// 设置贴图的颜色
    /// </summary>
    public static void SetTexColor(GameObject obj, float r, float g, float b)
    {
        if (obj == null)
        {
            return;
        }
        UITexture t = obj.GetComponent<UITexture>();
        if (t == null)
        {
            return;
        }
        // Builds the colour from r, g and b only, so alpha becomes 1 and any alpha already on the
        // texture is replaced.
        t.color = new Color(r, g, b);
    }

    /// <summary>
    /// 获取贴图大小
    /// </summary>
    public static Vector2 GetTexSize(GameObject obj)
    {
        if (obj == null)
        {
            return Vector2.zero;
        }
        UITexture t = obj.GetComponent<UITexture>();
        if (t == null)
        {
            return Vector2.zero;
        }
        // Returns the widget's size in local units, not the pixel size of the texture image, and
        // (0,0) when there is no UITexture.
        return t.localSize;
    }

    /// <summary>
    /// 设置贴图的UV
    /// </summary>
    public static void SetUVRect(GameObject obj, Rect rect)
    {
        if (obj == null)
        {
            return;
        }
        UITexture t = obj.GetComponent<UITexture>();
        if (t == null)
        {
            return;
        }
        // The rect is in normalised UV space, so (0,0,1,1) shows the whole texture.
        t.uvRect = rect;
    }

    /// <summary>
    /// 设置窗口层级
    /// </summary>
    public static void SetObjTexDepth(GameObject obj, int depth)
    {
        if (obj == null)
        {
            return;
        }
        UIWidget widget = obj.GetComponent<UIWidget>();
        if (widget == null)
        {
            return;
        }
        // Works on any UIWidget, not only textures.
        widget.depth = depth;
    }

    public static void AddObjTexDepth(GameObject obj, int addValue)
    {
        if (obj == null)
        {
            return;
        }
        UIWidget widget = obj.GetComponent<UIWidget>();
        if (widget == null)
        {
            return;
        }
        // Goes through SetObjTexDepth so that relative and absolute depth changes share one write
        // path. For example, depth 5 and addValue -2 give 3.
        SetObjTexDepth(obj, widget.depth + addValue);
    }

    /// <summary>
    /// 灰化图标
    /// </summary>
    public static void SwitchGrayTexture(GameObject obj, bool gray)
    {
        if (obj == null)
        {
            return;
        }
        // A grey texture component and a grey mask component are handled separately, so an object
        // with both has both switched, and one with neither is left unchanged.
        GrayTexture grayTex = obj.GetComponent<GrayTexture>();
        if (grayTex != null)
        {
            if (gray)
            {
                grayTex.setGray();
            }
            else
            {
                grayTex.setNormal();
            }
        }
        GrayTextureMask grayTexMask = obj.GetComponent<GrayTextureMask>();
        if (grayTexMask != null)
        {
            if (gray)
            {
                grayTexMask.setGray();
            }
            else
            {
                grayTexMask.setNormal();
            }
        }
    }

    public static void SetUvRectTween(GameObject obj, Rect from, Rect to)
    {
        if (obj == null)
        {
            return;
        }
        // Only the from and to ends are replaced. This method does not restart or play the
        // interpolation.
        InterpolatorUVRect interpol = obj.GetComponent<InterpolatorUVRect>();
        if (interpol != null)
        {
            interpol.from = from;
            interpol.to = to;
        }
    }

    /// <summary>
    /// UILabel设置为一个文本
    /// </summary>
    public static void SetUILabelText(GameObject obj, string text)
    {
        if (obj != null)
        {
            UILabel label = obj.GetComponent<UILabel>();
            if (label != null)
            {
                label.text = text;
            }
        }
    }

    public static string GetUILabelText(GameObject obj)
    {
        if (obj != null)
        {
            UILabel label = obj.GetComponent<UILabel>();
            if (label != null)
            {
                return label.text;
            }
        }
        // Returns an empty string both when the object is missing and when it has no UILabel, so
        // Lua cannot tell these apart from a label with empty text.
        return String.Empty;
    }

    public static void SetSliderValue(GameObject go, float value)
    {
        if (null != go)
        {
            UISlider s = go.GetComponent<UISlider>();
            if (null != s)
            {
                s.value = value;
            }
        }
    }

    /// <summary>
    /// 设置UISprite的贴图
    /// </summary>
    public static void SetUISpriteName(GameObject obj, String name)
    {
        if (obj != null)
        {
            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.spriteName = name;
            }
        }
    }

    //UITexture的翻转

    public static void SetTexFlip(GameObject obj, int flipType)
    {
        if (obj == null)
        {
            return;
        }

        UITexture texture = obj.GetComponent<UITexture>();

        if (texture == null)
        {
            return;
        }

        UIBasicSprite.Flip flip = UIBasicSprite.Flip.Nothing;
        switch (flipType)
        {
            case (int)UIBasicSprite.Flip.Nothing:
                flip = UIBasicSprite.Flip.Nothing;
                break;

            case (int)UIBasicSprite.Flip.Horizontally:
                flip = UIBasicSprite.Flip.Horizontally;
                break;

            case (int)UIBasicSprite.Flip.Vertically:
                flip = UIBasicSprite.Flip.Vertically;
                break;

            case (int)UIBasicSprite.Flip.Both:
                flip = UIBasicSprite.Flip.Both;
                break;

            default:
                flip = UIBasicSprite.Flip.Nothing;
                break;
        }

        // Assigns flip only when it differs from the current value.
        if (texture.flip == flip)
        {
            return;
        }

        texture.flip = flip;
    }

    /// <summary>
    /// 设置UIButton的4种状态
    /// </summary>
    public static void SetButtonStateSprite(GameObject obj, int state, string name)
    {
        if (obj != null)
        {
            UIButton button = obj.GetComponent<UIButton>();
            if (button != null)
            {
                switch (state)
                {
                    case 1:
                        button.normalSprite = name;
                        break;
                    case 2:
                        button.hoverSprite = name;
                        break;
                    case 3:
                        button.pressedSprite = name;
                        break;
                    case 4:
                        button.disabledSprite = name;
                        break;
                }
            }
        }
    }

    public static void SetUIWidgetWidth(GameObject obj, int w)
    {
        if (obj != null)
        {
            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.width = w;
            }
        }
    }

    public static void SetUIWidgetHeight(GameObject obj, int h)
    {
        if (obj != null)
        {
            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.height = h;
            }
        }
    }

    //将物体的实际长度取出来
    public static int GetUIWidgetWidth(GameObject obj)
    {
        if (obj != null)
        {
            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget != null)
            {
                return widget.width;
            }
        }
        return 0;
    }

    public static int GetUIWidgetHeight(GameObject obj)
    {
        if (obj != null)
        {
            UIWidget widget = obj.GetComponent<UIWidget>();
            if (widget != null)
            {
                return widget.height;
            }
        }
        return 0;
    }


    public static void SetUIToggle(GameObject obj, Boolean toggle)
    {
        if (obj != null)
        {
            UIToggle t = obj.GetComponent<UIToggle>();
            if (t != null)
            {
                t.value = toggle;
            }
        }
    }

    /// <summary>
    /// As with SetTexColor, alpha is fixed at 1.
    /// </summary>
    public static void SetLabelColor(GameObject obj, float r, float g, float b)
    {
        if (obj != null)
        {
            UILabel label = obj.GetComponent<UILabel>();
            if (label != null)
            {
                label.color = new Color(r, g, b);
            }
        }
    }

    /// <summary>
    /// This name marks the one loading panel, so that PresentLoadingUI and RemoveLoadingUI can find
    /// it again with GameObject.Find.
    /// </summary>
    const String GAME_LOADING_UI_OBJ_NAME = "@GAME_LOADING_PANEL";
    /// <summary>
    /// Returns true if a loading panel already exists or one was just added under the UI root. At
    /// most one panel with this name is created per call, and an existing panel is reused rather
    /// than duplicated.
    /// </summary>
    public static bool PresentLoadingUI()
    {
        //当前已经加了
        GameObject go = GameObject.Find(GAME_LOADING_UI_OBJ_NAME);
        if (go != null)
        {
            return true;
        }

        GameObject go_root = GameObject.Find("_ROOT/_UI_ROOT");
        go = GameObjectHelper.AddChildPrefab(go_root, UIDefine.GAME_LOADING_PREFAB);
        if (go != null)
        {
            // Renaming the new object is what lets later lookups by GAME_LOADING_UI_OBJ_NAME find
            // it.
            go.name = GAME_LOADING_UI_OBJ_NAME;
        }
        return go != null;
    }

    public static void RemoveLoadingUI()
    {
        // GameObject.Find finds only active objects, so a loading panel that has been deactivated
        // is not found or removed here.
        GameObject go = GameObject.Find(GAME_LOADING_UI_OBJ_NAME);
        if (go != null)
        {
            GameObject.Destroy(go);
        }
    }

    /// <summary>
    /// Unlike SetLabelColor and SetTexColor, the caller gives alpha as well.
    /// </summary>
    public static void SetSpriteColor(GameObject obj, float r, float g, float b, float a)
    {
        if (obj != null)
        {
            UISprite sprite = obj.GetComponent<UISprite>();
            if (sprite != null)
            {
                sprite.color = new Color(r, g, b, a);
            }
        }
    }

    /// <summary>
    /// 设置UIButton为可用，不可用
    /// </summary>
    public static void SetUIButtonEnable(GameObject obj, bool enable)
    {
        if (obj != null)
        {
            UIButton button = obj.GetComponent<UIButton>();
            if (button != null)
            {
                // Sets isEnabled rather than the behaviour's enabled flag, so the button stays in
                // place and shows its disabled state.
                button.isEnabled = enable;
            }
        }
    }


    public static bool GetUIButtonEnable(GameObject obj)
    {
        if (obj != null)
        {
            UIButton button = obj.GetComponent<UIButton>();
            if (button != null)
            {
                return button.isEnabled;
            }
        }
        // Returns false when the object or the button is missing, the same as for a disabled
        // button.
        return false;
    }
    /// <summary>
    /// 组件是否启用
    /// </summary>
    public static void SetComponentEnable(GameObject obj, String componentType, bool enable)
    {
        if (obj == null)
        {
            return;
        }
        MonoBehaviour mb = obj.GetComponent(componentType) as MonoBehaviour;
        if (mb == null)
        {
            return;
        }
        mb.enabled = enable;
    }


    /// <summary>
    /// name is the shader property that gets the colour.
    /// </summary>
    public static void SetMaterialColor(GameObject obj, string name, float r, float g, float b, float a)
    {
        if (obj == null)
        {
            return;
        }
        if (obj.renderer != null)
        {
            Renderer render = obj.GetComponent<MeshRenderer>();
            if (render != null)
            {
                // Renderer.material gives this renderer its own material instance, so other
                // objects that share the original material keep their colour.
                render.material.SetColor(name, new Color(r,g,b,a));
            }
        }
    }
}
