public enum PlanetNavItemMode
{
	Free,
	NeedRegister,
	Locked
}
