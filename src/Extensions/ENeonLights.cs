namespace UnsafeCallouts.Extensions
{
	/// <summary>
	/// The values are the game's neon indices, and they are listed out of numeric order, so cast by
	/// value rather than by position.
	/// </summary>
	public enum ENeonLights
	{
		Front = 2, // Neon 2
		Back = 3, // Neon 3
		Left = 0, // Neon 0
		Right = 1, // Neon 1
	}
}
