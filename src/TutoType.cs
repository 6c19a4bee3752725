/// <summary>
/// Tutorial kinds. The numbers are saved in the tutorial state file, so they must not change.
/// </summary>
public enum TutoType
{
	GridShow = 0,
	Radar = 1,
	PeaceTime = 2,
	EnemyDead = 3,
	Combine = 4,
	PickFood = 5,
	Attack = 6,
	MaxLifePotion = 7,
	PickWeapon = 8,
	PickShield = 9,
	SunSets = 10,
	Overwhelm = 11,
	ItemIgnored = 12,
	RewindMore = 13
}
