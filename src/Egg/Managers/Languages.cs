namespace Egg.Managers
{
	/// <summary>
	/// The languages the texts come in; each name is also the name of its text file.
	/// </summary>
	public enum Languages
	{
		GBR,
		NOR,
		ESP
	}
}
