/// <summary>
/// How the scores of a leaderboard or achievement compare; read from the "type" of each item in
/// Levels/Social.
/// </summary>
public enum SocialItemType
{
	HighIsBetter,
	LowIsBetter
}
