/// <summary>
/// Redirect result codes: OK at zero, followed by three failure kinds.
/// </summary>
public enum QaRedirectCode
{
	OK,
	DispatchServerIpInvalid,
	BinNotFound,
	XmlQaNodeNotConfig
}
