/// <summary>
/// Path and name constants shared by UI code. The login and register panels load the two SDK panel
/// prefab paths with ResourceMgr.Load and place them under _ROOT/_UI_ROOT. The other prefab paths
/// are relative in the same style, except the EDITOR entries, which are full Assets paths with a
/// .prefab extension. The blood bar entries pair an atlas path with two sprite names, and the font
/// and bundle entries give locations. APPEAR_OBJS_ROOT is a slash-separated hierarchy path of the
/// form GameObject.Find takes. The two GAME_LOADING entries give an @-prefixed name and a prefab
/// path.
/// </summary>
public static class UIDefine
{
	public const string BLOOD_PREFAB = "UILayout/Internal/BloodUp/BloodUp";

	public const string UI_POINTER_PREFAB = "UILayout/Internal/Control/UI_LootUp";

	public const string PLAYER_HEAD_PREFAB = "UILayout/Internal/Control/UI_PlayerHeadV2";

	public const string COMMON_TEXTURE_PREFAB = "UILayout/Internal/Control/CommonTexture";

	public const string NUM_UP_PREFABE = "UILayout/Internal/Control/UI_LabelFadeOut";

	public const string AUTO_PATCH_PREFAB = "UILayout/Internal/AutoPatch/UIPanelAutoPatch";

	public const string DEV_SDK_LOGIN_PREFAB = "UILayout/Internal/DevSDK/PanelDevSDKLogin";

	public const string DEV_SDK_PAYMENT_PREFAB = "UILayout/Internal/DevSDK/PanelDevSDKPayment";

	public const string IOS_EVVORIO_SDK_LOGIN_PREFAB = "UILayout/V2/PanelAccountEntry";

	public const string IOS_EVVORIO_SDK_REGISTER_PREFAB = "UILayout/V2/PanelNewAccount";

	public const string IOS_EVVORIO_SDK_MODIFY_PWD = "UILayout/V2/PanelModifyPwd";

	public const string EDITOR_DECORATION_TEMPLATE_PREFAB = "Assets/Develop/Editor/Prefab/DecorationTemplate.prefab";

	public const string EDITOR_FLOOR_TEMPLATE_PREFAB = "Assets/Develop/Editor/Prefab/FloorTemplate.prefab";

	public const string EDITOR_PATHPOINT_PREFAB = "Assets/Develop/Editor/Prefab/HeroPathPoint.prefab";

	public const string EDITOR_STAGE_TEMPLATE_PREFAB = "Assets/Develop/Editor/Prefab/StageTemplate.prefab";

	public const string BLOODBAR_ATLASNAME = "UIAtlas/HP";

	public const string FRIEND_BLOODBAR_SPRITENAME = "UI_HP_001";

	public const string ENEMY_BLOODBAR_SPRITENAME = "UI_HP_002";

	public const string DEFAULT_FONT_PATH = "UIFont/Content";

	public const string ZONGYI_FONT_PATH = "UIFont/Title";

	public const string GUI_FONT_ASSETS = "BinaryData/Assetbundle/UIFont";

	public const string APPEAR_OBJS_ROOT = "_ROOT/_MANAGER/_APPEARS/_APPEAR_OBJS";

	public const string MAIN_LOBBY_NAME = "_MAIN_LOBBY_ROOT";

	public const string GAME_LOADING_NAME = "@GAME_LOADING_PANEL";

	public const string GAME_LOADING_PREFAB = "Internal/Loading/ComebackGame";
}
