/// <summary>
/// Creates T with new() on the first read of Ins, then returns that same instance.
/// </summary>
public class Singleton<T> where T: new()
{
	private static T instance;
	
	public static T Ins {
		get {
			if (instance == null) {
				instance = new T();
			}
			return instance;
		}
	}
}
