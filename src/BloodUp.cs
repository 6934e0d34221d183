/*
 * Shows floating combat numbers above actors. A static table maps each type code to a style
 * holding the animation clip, text colour, gradient colours, sign prefix, whether damage is
 * jittered, and label alignment and overflow. initBlood looks up the actor and the style, fills
 * the label, applies a depth raise for critical hits and plays the clip. Update then re-projects
 * the stored world position through the NGUI camera each frame so the number follows camera
 * movement, and Finished hides the object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using StringComparer = System.StringComparer;

/// <summary>
/// Display settings for one floating-number type; the shorter constructor uses a
/// white-to-light-grey gradient, the longer one takes both gradient colours.
/// </summary>
class BloodUpStyle
{
	public string anim;
	public Color color;
	public Color colorFadeTop;
	public Color colorFadeBottom;
	public string prefix;
	public bool randomValue;
	public NGUIText.Alignment alignment;
	public UILabel.Overflow overflow;

	public BloodUpStyle(string _anim, Color _color, string _prefix = "", bool _randomValue = false, NGUIText.Alignment _align = NGUIText.Alignment.Center, UILabel.Overflow _overflow = UILabel.Overflow.ResizeFreely)
	{
		anim = _anim;
		color = _color;
		colorFadeTop = Color.white;
		colorFadeBottom = new Color(0.69803923f, 0.69803923f, 0.69803923f, 1f);
		prefix = _prefix;
		randomValue = _randomValue;
		alignment = _align;
		overflow = _overflow;
	}

	public BloodUpStyle(string _anim, Color _color, Color _colorFadeTop, Color _colorFadeBottom, string _prefix = "", bool _randomValue = false, NGUIText.Alignment _align = NGUIText.Alignment.Center, UILabel.Overflow _overflow = UILabel.Overflow.ResizeFreely)
	{
		anim = _anim;
		color = _color;
		colorFadeTop = _colorFadeTop;
		colorFadeBottom = _colorFadeBottom;
		prefix = _prefix;
		randomValue = _randomValue;
		alignment = _align;
		overflow = _overflow;
	}
}

/**
 * 战斗飘血.
 */
public class BloodUp : MonoBehaviour
{
	/// <summary>
	/// Every code here is registered in the static constructor; any other value makes the lookup in
	/// initBlood throw KeyNotFoundException.
	/// </summary>
	private const int BloodUpType_Hurt_Hero = 101;						// 英雄受伤
	private const int BloodUpType_Hurt_Opponent = 102;					// 敌人受伤
	private const int BloodUpType_Crit_Hurt_Hero = 103;					// 英雄暴击受伤
	private const int BloodUpType_Crit_Hurt_Opponent = 104;				// 敌人暴击受伤
	private const int BloodUpType_Shield_Hero = 201;					// 英雄护盾减少
	private const int BloodUpType_Shield_Opponent = 202;				// 敌人护盾减少
	private const int BloodUpType_Crit_Shield_Hero = 203;				// 英雄暴击护盾减少
	private const int BloodUpType_Crit_Shield_Opponent = 204;			// 敌人暴击护盾减少
	private const int BloodUpType_Recovery_MP = 301;					// 魔法回复
	private const int BloodUpType_Recovery_HP = 302;					// 生命回复
	private const int BloodUpType_Recovery_Shield = 303;				// 护盾回复
	private const int BloodUpType_Miss = 401;                           // Miss
	private const int BloodUpType_Reduce_MP = 501;						// 魔法dmg
	private const int BloodUpType_Hurt_Reduced = 502;					// 伤害减免
	private const int BloodUpType_Gain_Gold = 601;                      // 获得金币

	/// <summary>
	/// Clip names played on this object's legacy Animation component; initBlood compares against
	/// Anim_Hurt_Crital to decide the critical depth raise.
	/// </summary>
	private const string Anim_Hurt = "BloodUp_Hurt";  // 受伤动画
	private const string Anim_Hurt_Crital = "BloodUp_Hurt_Crital";  // 暴击受伤动画
	private const string Anim_Miss = "BloodUp_Miss";	// Miss动画
	private const string Anim_Recovery = "BloodUp_Recovery";		// hp、mp、护盾回复动画
	private const string Anim_Gain_Gold = "BloodUp_Gain_Gold";		// 获得金币动画

	public UILabel label;
	private Vector3 originalPosition;
	private Camera uicamera;
	/// <summary>
	/// screenScale is Screen.width over a 1280-pixel reference width; critDepth is how much depth
	/// this instance currently adds to its label.
	/// </summary>
	float screenScale = 1f;
	int critDepth = 0;
	private static Dictionary<int, BloodUpStyle> Anim_Type = new Dictionary<int, BloodUpStyle>();
	
	/// <summary>
	/// Fills the shared table once for the class; Add throws on a repeated key, so each code is
	/// registered exactly once.
	/// </summary>
	static BloodUp()
	{
		// 英雄受伤
		Color outlineColor = new Color(1, 205.0f / 255.0f, 195.0f / 255.0f);
		Color backColor = new Color(1, 17.0f / 255.0f, 17.0f / 255.0f);
		Anim_Type.Add(BloodUpType_Hurt_Hero, new BloodUpStyle(Anim_Hurt, Color.white, outlineColor, backColor, "-", true));

		// 英雄暴击
		outlineColor = new Color(1, 179.0f / 255.0f, 179.0f / 255.0f);
		backColor = new Color(239.0f / 255.0f, 106.0f / 255.0f, 65.0f / 255.0f);
		Anim_Type.Add(BloodUpType_Crit_Hurt_Hero, new BloodUpStyle(Anim_Hurt_Crital, Color.white, outlineColor, backColor, "-", true));

		// 敌人受伤
		outlineColor = new Color(245.0f / 255.0f, 28 / 255.0f, 0);
		backColor = new Color(240.0f / 255.0f, 185.0f / 255.0f, 0);
		Anim_Type.Add(BloodUpType_Hurt_Opponent, new BloodUpStyle(Anim_Hurt, Color.white, outlineColor, backColor, "-", true));

		// 敌人暴击受伤
		outlineColor = new Color(1, 103 / 255.0f, 8 / 255.0f);
		backColor = new Color(1, 223 / 255.0f, 114 / 255.0f);
		Anim_Type.Add(BloodUpType_Crit_Hurt_Opponent, new BloodUpStyle(Anim_Hurt_Crital, Color.white, outlineColor, backColor, "-", true));

		// 英雄护盾减少
		Anim_Type.Add(BloodUpType_Shield_Hero, new BloodUpStyle(Anim_Hurt, Color.white, Color.white, Color.yellow, "-", true));

		// 英雄暴击护盾减少
		Anim_Type.Add(BloodUpType_Crit_Shield_Hero, new BloodUpStyle(Anim_Hurt_Crital, Color.white, Color.white, Color.yellow, "-", true));

		// 敌人护盾减少
		Color outlineColor2 = new Color(1, 164 / 255.0f, 0);
		Color backColor2 = new Color(1, 234 / 255.0f, 0);
		Anim_Type.Add(BloodUpType_Shield_Opponent, new BloodUpStyle(Anim_Hurt, Color.white, outlineColor2, backColor2, "-", true));

		// 敌人暴击护盾减少
		Anim_Type.Add(BloodUpType_Crit_Shield_Opponent, new BloodUpStyle(Anim_Hurt_Crital, Color.white, outlineColor2, backColor2, "-", true));

		// Miss
		Anim_Type.Add(BloodUpType_Miss, new BloodUpStyle(Anim_Miss, Color.white));

		// 魔法回复
		Anim_Type.Add(BloodUpType_Recovery_MP, new BloodUpStyle(Anim_Recovery, new Color(0.608f, 0.03f, 0.902f), "+"));
		// 生命回复
		Anim_Type.Add(BloodUpType_Recovery_HP, new BloodUpStyle(Anim_Recovery, Color.green, "+"));
		// 护盾回复
		Anim_Type.Add(BloodUpType_Recovery_Shield, new BloodUpStyle(Anim_Recovery, Color.yellow, "+"));
		// 魔法减少
		Anim_Type.Add(BloodUpType_Reduce_MP, new BloodUpStyle(Anim_Hurt, new Color(0.608f, 0.03f, 0.902f), "-"));
		// 伤害减免
		Anim_Type.Add(BloodUpType_Hurt_Reduced, new BloodUpStyle(Anim_Miss, Color.cyan));
		// 获得金币
		Anim_Type.Add(BloodUpType_Gain_Gold, new BloodUpStyle(Anim_Gain_Gold, new Color(0, 150.0f / 255.0f, 1), "+", false, NGUIText.Alignment.Left, UILabel.Overflow.ShrinkContent));
    }

	/// <summary>
	/// Lifts the screen point by 30 reference pixels scaled by width, so 45 pixels on a 1920-wide
	/// screen, and flattens z to 0. If either camera is missing the number is placed at the world
	/// origin.
	/// </summary>
	private Vector3 worldToUI(Vector3 pos)
	{
		Camera camera = Camera.main;
		if (null != camera && null != uicamera)
		{
			Vector3 screenPos = camera.WorldToScreenPoint(pos);
			screenPos.y += 30 * screenScale;
			Vector3 uiPos = uicamera.ScreenToWorldPoint(screenPos);
			uiPos.z = 0;
			return uiPos;
		}
        return Vector3.zero;
	}

	private static string randomModifyValue(string s)
	{
		// Jitters damage by up to 5 percent, so 200 becomes a value from 190 to 210; values of 10
		// or less, negatives included, come back unchanged. The text must be an integer string or
		// int.Parse throws.
		int value = int.Parse(s);
		// 小于10的伤害不做随机
		if (value <= 10)
		{
			return s;
		}
		float modifyBase = UnityEngine.Random.Range(0.95f, 1.05f);
		int newValue = (int)Mathf.Round(value * modifyBase);
		return Mathf.Max(1, newValue).ToString();
	}
	
	public bool initBlood(int _id, int type, string text)
	{
		// An unknown actor id returns false before the label is touched.
		GameObject moveActor = ActorManager.Ins.GetActor(_id);
		if (null == moveActor)
		{
			return false;
		}
		ActorAttr attr = moveActor.GetComponent<ActorAttr>();
        uicamera = NGUITools.FindCameraForLayer(LayersDefine.Ngui);
        
		#region 生成位置
		Vector3 pos = moveActor.transform.position;
        // The number starts at the actor's hp bar height above its pivot; this world point is kept
        // and re-projected every frame.
        originalPosition = new Vector3(pos.x, pos.y + attr.hpBarHeight, pos.z);
		#endregion

		#region 飘血文本内容
        BloodUpStyle style = Anim_Type[type];
		label.color = style.color;
		label.applyGradient = true;
		label.gradientTop = style.colorFadeTop;
		label.gradientBottom = style.colorFadeBottom;
		// The prefix is added after jitter, so text 200 on a hero hit can show as -197.
		label.text = style.prefix + (style.randomValue ? randomModifyValue(text) : text);
        label.alignment = style.alignment;
        label.overflowMethod = style.overflow;
        // Gold uses left alignment with ShrinkContent, so the fixed width of 100 bounds the text.
        if ( type == BloodUpType_Gain_Gold )
            label.width = 100;
		#endregion

        // Set before Update so the first placement already uses this screen's scale; calling
        // Update here positions the number at once instead of waiting for the next frame.
        screenScale = Screen.width / 1280.0f;
        Update();

        // A reused number first drops the raise of its last critical hit.
        label.depth -= critDepth;
        critDepth = 0;
        // Critical hurts draw 10 depth above the label's base so they sit over ordinary numbers;
        // critDepth records the raise so the next call can undo it.
        if (style.anim == Anim_Hurt_Crital)
        {
            label.depth += 10;
            critDepth = 10;
        }
        animation.Play(style.anim);

        return true;
	}


	/// <summary>
	/// Deactivates the object without destroying it, which is why initBlood undoes an earlier
	/// critical raise when the object is used again.
	/// </summary>
	public void Finished()
	{
		gameObject.SetActive(false);
	}
	
	void Update()
	{
        transform.position = worldToUI(originalPosition);
	}
}
