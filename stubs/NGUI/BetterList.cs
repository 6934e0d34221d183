// Stand-in for NGUI (the UI library): BetterList, a list over a growing array whose size and
// indexer are read directly.
public class BetterList<T>
{
	public T[] buffer = new T[8];
	public int size = 0;

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, buffer.Length * 2);
		buffer[size++] = item;
	}

	/// <summary>Removes the first equal item and keeps the order of the rest; false when absent.</summary>
	public bool Remove(T item)
	{
		int i = System.Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return false;
		--size;
		System.Array.Copy(buffer, i + 1, buffer, i, size - i);
		buffer[size] = default(T);
		return true;
	}

	public void Clear()
	{
		System.Array.Clear(buffer, 0, size);
		size = 0;
	}
}
