/// <summary>
/// Constants for the account service: game id, endpoint URLs and account type codes, where "1" is
/// guest and "0" normal. The platform number is derived from sdk_ver_id; with 200 it is 100100 +
/// 200 - 200 = 100100.
/// </summary>
public class IOS_Evvorio_SDK_Define
{
	public const uint gameid = 4u;

	public const string url_register = "http://account.portal.example/user/reg";

	public const string url_login = "http://account.portal.example/user/login";

	public const string url_guest_login = "http://account.portal.example/user/guest_login";

	public const string url_modify_pwd = "http://account.portal.example/user/modify_pwd";

	public const string url_bind = "http://account.portal.example/user/bind";

	public const string url_recentserver = "http://account.portal.example/login/recentserver";

	public const string url_eventpoint = "http://stats.portal.example/api/pointlog";

	public const string account_guest = "1";

	public const string account_normal = "0";

	public static int platform => 100100 + sdk_ver_id - 200;

	public static int sdk_ver_id => 200;
}
