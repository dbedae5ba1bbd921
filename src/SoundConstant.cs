/// <summary>
/// Indices into the battle scene's SoundControl SFX list.
/// </summary>
public static class SoundConstant
{
	public static class SFX
	{
		public const int SHOWTIME = 0;
		public const int LOSE = 1;
	}
}
