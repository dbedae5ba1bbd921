/// <summary>
/// A timed buff: its id, its strength and its length in seconds.
/// </summary>
public class BuffData
{
	public string id;
	public float value;
	public float length;
}
