/// <summary>
/// Moon phase drawn by the dynamic background.
/// </summary>
public enum MoonType
{
	FirstQuarter,
	Full
}
