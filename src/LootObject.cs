/*
 * Drives one dropped loot item from launch to removal. StartDrop stores the item and flight data.
 * Update then moves the item ballistically under LootDropMgr.G until it lands at the target
 * height, waits out the stay timer, and calls Leave to play the pick-up effect and a pointer
 * popup. After the destroy timer runs out, the object destroys itself. The stabled and leaving
 * flags select the current stage, and SetStayPending can shorten the wait from outside.
 */
using UnityEngine;

public class LootObject : MonoBehaviour
{
    private const float STAY_PENDING = 8f;
    private const float DESTORY_PENDING = 2f;
    private const string ICON_RESOURCE_PATH = "UIIcon/";
    private const string DEFAULT_ICON = "UI_Wenhao";

    public GameObject objectNode;
    public GameObject shadowNode;
    private string itemAtlas;
    private string itemSpriteName;
    private bool isDNA;
    private string bgSpriteName;
    private Vector3 targetPosition;
    private Vector3 speed;
    private GameObject fxTemplate;
    /// <summary>
    /// Set on landing; LootDropMgr reads it to keep landed items off the shaded layer.
    /// </summary>
    public bool stabled = false;
    private bool leaving = false;

    private int sequence;
    /// <summary>
    /// Seconds the item stays on the ground after landing; StartDrop replaces this default with its
    /// own value.
    /// </summary>
    private float stayPending = STAY_PENDING;
	
	public Vector3 GetTargetPosition()
	{
		return targetPosition;
	}

    public void StartDrop(string _itemAtlas
                    , string _itemSpriteName
                    , bool _isDNA
                    , string _bgSpriteName
                    , float _stayPending
                    , Vector3 _targetPosition
                    , Vector3 _speed
                    , bool shouldRotate
                    , GameObject _objectTemplate
                    , GameObject _fxTemplate
                    , int _sequence)
    {
        itemAtlas = _itemAtlas;
        itemSpriteName = _itemSpriteName;
        isDNA = _isDNA;
        bgSpriteName = _bgSpriteName;
        targetPosition = _targetPosition;
        speed = _speed;
        // Every flag and timer is reset here, so the stages in Update start again from the flight
        // stage.
        destoryPending = DESTORY_PENDING;
        fxTemplate = _fxTemplate;
        sequence = _sequence;

        shadowNode.SetActive(false);
        gameObject.SetActive(true);
        stabled = false;
        leaving = false;
        stayPending = _stayPending;

        if (null != _objectTemplate)
        {
            GameObject instance = GameObject.Instantiate(_objectTemplate) as GameObject;
            instance.transform.parent = objectNode.transform;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
        }

        if (shouldRotate)
        {
            Animation animComponent = GetComponent<Animation>();
            if (null != animComponent)
            {
                animComponent.Play("loot_rotation_1");
            }
        }
    }

    public void SetStayPending(float pending)
    {
        // The wait can only be lowered, and only before leaving: a current 8 with a request of 1.2
        // becomes 1.2, while a request of 10 is ignored. While the item is still falling, the
        // shortened wait only starts counting after landing.
        if (!leaving)
        {
            if (pending < stayPending)
            {
                stayPending = pending;
            }
        }
    }

    private float destoryPending = DESTORY_PENDING;
    private void Leave()
    {
        // Set first, so the destroy countdown in Update still runs if the popup below cannot be
        // built.
        leaving = true;

        Animation animComponent = GetComponent<Animation>();
        if (null != animComponent)
        {
            animComponent.Play("loot_up_1");
        }

        if (null != fxTemplate)
        {
            GameObject fxInstance = GameObject.Instantiate(fxTemplate) as GameObject;
            fxInstance.transform.parent = transform;
            fxInstance.transform.localPosition = Vector3.zero;
            fxInstance.transform.localRotation = Quaternion.identity;
            GameObjectHelper.SetParticleScale(fxInstance, .4f);
            fxInstance.SetActive(true);
        }

        GameObject popPropTemplate = ResourceMgr.Load(UIDefine.UI_POINTER_PREFAB) as GameObject;
		if (null == popPropTemplate)
		{
			Debug.LogError("UI_LootUp NOT Found");
			return;
		}
        GameObject popPropObject = GameObject.Instantiate(popPropTemplate) as GameObject;
        if (null == popPropObject)
        {
            return;
        }
        Transform headSpriteT = popPropObject.transform.FindChild("PropItemGroup/HeadSprite");
        Transform dnaSpriteT = popPropObject.transform.FindChild("PropItemGroup/DNAMask");
        Transform backgroundT = popPropObject.transform.FindChild("PropItemGroup/Background");
        // The popup is filled and pointed only when all three children exist; otherwise it is left
        // as instantiated.
        if (null != headSpriteT && null != dnaSpriteT && null != backgroundT)
        {
            UISprite headSprite = headSpriteT.GetComponent<UISprite>();
            UISprite backgroundSprite = backgroundT.GetComponent<UISprite>();
            if (null != headSprite && null != backgroundSprite)
            {
                ResourceMgr.SetSprite(headSpriteT.gameObject, itemAtlas, itemSpriteName);
                backgroundSprite.spriteName = bgSpriteName;
                dnaSpriteT.gameObject.SetActive(isDNA);
                // Each sequence step lowers both depths by two, so sequence 3 lowers them by 6 and
                // newer icons sit beneath older ones.
                headSprite.depth -= sequence * 2;
                backgroundSprite.depth -= sequence * 2;
                // The manager reparents the popup under itself, so the popup is cleared when the
                // battle ends rather than with this loot.
                GameObjectPointerMgr.PointerObject(gameObject, popPropObject, 0f, 20f);
            }
        }
    }

    void Update()
    {
        if (!stabled)
        {
            //not stabled
            var gravity = LootDropMgr.G;
            // Position moves with the current velocity first, then gravity lowers speed.y: one
            // simple Euler step per frame.
            transform.position += Time.deltaTime * speed;
            speed.y += gravity * Time.deltaTime;
            // Snaps to the target height when it crosses it on the way down, so that large frame
            // steps do not leave it below the ground.
            if (speed.y < 0f && transform.position.y <= targetPosition.y)
            {
                // Reached only while falling (speed.y below zero), so a launch that starts below
                // the target does not land on its way up.
                Vector3 pos = transform.position;
                pos.y = targetPosition.y;
                transform.position = pos;
                stabled = true;
                shadowNode.SetActive(true);
            }
        }
        else if (!leaving)
        {
            stayPending -= Time.deltaTime;
            if (stayPending <= 0f)
            {
                Leave();
            }
        }
        else if (destoryPending > 0f)
        {
            destoryPending -= Time.deltaTime;
            if (destoryPending <= 0f)
            {
                GameObject.Destroy(gameObject);
            }
        }
    }
}
