/// <summary>
/// Delegate for handlers that take their arguments as one untyped object array.
/// </summary>
public delegate void CALLBACK(object[] args);
