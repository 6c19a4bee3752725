/// <summary>
/// Look of the streak an AttackPath draws.
/// </summary>
public enum AttackMotionStreakType
{
	White,
	WhiteParticles,
	Fire,
	FireParticles,
	Boom,
	Poison,
	PoisonParticles,
	Heal,
	Black,
	BlackParticles,
	Arrow,
	RedArrow,
	Red,
	RedParticles,
	PinkParticles,
	BloodParticles
}
