/// <summary>
/// Weapon and sound variation types, named by number in the level data.
/// </summary>
public enum SpecialWeaponsType
{
	Normal = 0,
	Monochrome = 1,
	Remover = 2,
	Stabilizer = 3,
	S_M = 4,
	M_R = 5,
	R_S = 6,
	S_M_R = 7,
	V1 = 8,
	V2 = 9,
	V3 = 10,
	V4 = 11,
	Mono = 12
}
