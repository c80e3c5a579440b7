/// <summary>
/// Mutable holder pairing a key with a value of independent types.
/// </summary>
public class Pair<T1, T2>
{
    public T1 Key { get; set; }
    public T2 Value { get; set; }

    public Pair() { }
    public Pair(T1 key, T2 value) { Key = key; Value = value; }
}
