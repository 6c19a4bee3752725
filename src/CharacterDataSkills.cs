/// <summary>
/// Skills a character can hold. Saved as an int with each skill, so the numbers must not change.
/// </summary>
public enum CharacterDataSkills
{
	GoodGuy = 0,
	BadGuy = 1
}
