/*
 * Holds the main lobby's camera and shared tuning values for the parallax layers and exposes the
 * first instance to wake as Ins. It answers two events: DragEnable toggles whether layers react to
 * input, and MainLobbyMoveTo shifts every layer so a named scene object lines up with the camera,
 * plus an offset.
 */
using UnityEngine;

public class MainLobbyManager: MonoBehaviourX {

    private bool isEnable = true;
    public Camera myCamera;
    public float damp;
    public float springOffset;
    public float buffSpeedFactor;
    public float springSpeed;
    public GameObject baseLayer;  

    private static MainLobbyManager mgr = null;
    public static MainLobbyManager Ins
    {
        get
        {
            return mgr;
        }
    }

    public bool IsEnabled { get { return isEnable; } }


    void Awake()
    {
        // Only the first instance becomes Ins; later ones still subscribe to both events.
        if (mgr == null)
        {
            mgr = this;
        }
        scope.Listen("DragEnable", OnDragEnable);
        scope.Listen("MainLobbyMoveTo", OnMainLobbyMoveTo);
    }

    public void OnDragEnable(object[] args)
    {
        isEnable = (bool)args[0];
    }

	public void OnMainLobbyMoveTo(object[] args)
    {
        string sceneName = (string)args[0];
        // The offset arrives boxed as a double, so it is unboxed as double before being narrowed
        // to float.
        float targetX = (float)(double)args[1];
        if(myCamera == null || sceneName == null) {
            return;
        }
        GameObject gameobjectRoot = GameObject.Find(UIDefine.APPEAR_OBJS_ROOT);          
		if(gameobjectRoot == null) {	
            return;
        }
        GameObject mainLobbyRootObj = GameObjectHelper.FindChildByName(gameobjectRoot, UIDefine.MAIN_LOBBY_NAME);
        if(mainLobbyRootObj == null) {
            return;
        }
        GameObject sceneObj = GameObjectHelper.FindChildByName(mainLobbyRootObj, sceneName);
        if(sceneObj == null) {
            return;
        }
        bool isSetRootDisabled = false;
        // The root is made active for the duration so that FindObjectsOfType, which skips inactive
        // objects, can see its layers; afterwards it is set back to inactive.
        if (!mainLobbyRootObj.activeSelf) { 
            mainLobbyRootObj.SetActive(true);
            isSetRootDisabled = true;
        }

        MainLobbyLayer sceneLayer = sceneObj.GetComponentInParent<MainLobbyLayer>();        
        if (sceneLayer != null)
        {
            float centerFactor = sceneLayer.speedFactor;            
            Vector3 cameraPos = myCamera.transform.position;            
            Vector3 scenePos = sceneObj.transform.position;            
            float orgTX = scenePos.x - cameraPos.x;
            // tx is the scene's offset from the camera, divided by the owning layer's factor. Each
            // layer moves by tx times its own factor, so an offset of 6 on a factor-2 layer shifts
            // a factor-1 layer by 3.
            float tx = orgTX / centerFactor;
            MainLobbyLayer[] parallelLayerArr = FindObjectsOfType<MainLobbyLayer>();
            foreach(MainLobbyLayer layer in parallelLayerArr) {
                if(null ==  layer.gameObject) {
                    continue;
                }
                float layerFactor = layer.speedFactor;
                float floatX = tx * layerFactor;
                Vector3 originPos = layer.gameObject.transform.position;
                // Each result is also shifted by targetX times the layer's factor and clamped to
                // that layer's own borders, so a target near an edge may not end up centred.
                float finalX = Mathf.Clamp(originPos.x - floatX - targetX * layer.speedFactor, layer.XLeftBorder, layer.XRightBorder);
                layer.gameObject.transform.position = new Vector3(finalX, originPos.y, originPos.z);
            }
        }

        if (isSetRootDisabled) { 
            mainLobbyRootObj.SetActive(false);
        }
    }
}
