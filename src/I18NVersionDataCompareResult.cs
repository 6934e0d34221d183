/// <summary>
/// Three-way comparison outcome with the signs -1, 0 and 1.
/// </summary>
public enum I18NVersionDataCompareResult
{
	Less = -1,
	Equal,
	Great
}
