/*
 * Creates UI pointer objects that track a target game object and keeps them as children of one
 * shared manager. Callers use the static PointerObject overloads, which forward to the current
 * instance or return null when there is none. One overload instantiates a prefab by resource name;
 * the other adopts an existing object. Both parent the pointer here, put it on the NGUI layer,
 * reset its scale and pass the target and offsets to its GameObjectPointer. All children are
 * destroyed when a battle ends or the game shuts down.
 */
using UnityEngine;

public class GameObjectPointerMgr : MonoBehaviourX
{
    private GameObjectPointerMgr()
        : base()
    {
        // Ins refers to the most recently constructed manager.
        instance = this;
    }

    private static GameObjectPointerMgr instance = null;
    public static GameObjectPointerMgr Ins
    {
        get
        {
            return instance;
        }
    }

    void Start()
    {
        scope.Listen("BattleOver", OnBattleOver);
        scope.Listen("GameShutdown", OnBattleOver);
    }

    void OnBattleOver(object[] args)
    {
        //clear all pointer objects
        GameObjectHelper.DestroyAllChildGameObject(gameObject);
    }

    GameObject _PointerObject(GameObject targetObject, string resourceName, float offsetX, float offsetY)
    {
        GameObject instanceTemplate = (GameObject)ResourceMgr.Load(resourceName);
        // The prefab is checked before it is instantiated, so a prefab without a GameObjectPointer
        // creates nothing and yields null.
        if (null == instanceTemplate.GetComponent<GameObjectPointer>())
        {
            Debug.LogError(resourceName + " without GameObjectPointer!");
            return null;
        }

        GameObject pointerObject = GameObject.Instantiate(instanceTemplate) as GameObject;
        pointerObject.transform.parent = transform;
        // The NGUI layer and unit scale are applied to both pointer sources so they look the same under
        // this parent.
        pointerObject.layer = LayersDefine.Ngui;
        pointerObject.transform.localScale = Vector3.one;
        GameObjectPointer pointer = pointerObject.GetComponent<GameObjectPointer>();
        pointer.PointObject(targetObject, offsetX, offsetY);
        return pointerObject;
    }

    GameObject _PointerObject(GameObject targetObject, GameObject pointerObject, float offsetX, float offsetY)
    {
        GameObjectPointer pointer = pointerObject.GetComponent<GameObjectPointer>();
        if (null == pointer)
        {
            Debug.LogError("pointerObject without GameObjectPointer!");
            return null;
        }

        pointerObject.transform.parent = transform;
        pointerObject.layer = LayersDefine.Ngui;
        pointerObject.transform.localScale = Vector3.one;
        pointer.PointObject(targetObject, offsetX, offsetY);
        return pointerObject;
    }

    public static GameObject PointerObject(GameObject targetObject, string resourceName, float offsetX, float offsetY)
    {
        // Unity's bool conversion also treats a destroyed instance as absent.
        if (instance)
        {
            return instance._PointerObject(targetObject, resourceName, offsetX, offsetY);
        }
        return null;
    }

    public static GameObject PointerObject(GameObject targetObject, GameObject pointerObject, float offsetX, float offsetY)
    {
        if (instance)
        {
            return instance._PointerObject(targetObject, pointerObject, offsetX, offsetY);
        }
        return null;
    }
}
