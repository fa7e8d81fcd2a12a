namespace Egg.Managers
{
	/// <summary>
	/// The kinds of level element a player must collect or beat to complete a level fully.
	/// </summary>
	public enum CompletionistTypes
	{
		Coin,
		Egg,
		Enemy
	}
}
