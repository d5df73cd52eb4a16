/// <summary>
/// Holds the version number as a float constant that is embedded at compile time wherever it is
/// referenced.
/// </summary>
public static class Info
{
	public const float VERSION = 0.93f;
}
