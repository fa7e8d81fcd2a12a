namespace Egg.UI.Panels.Custom
{
	/// <summary>
	/// A panel element that animates itself when its panel shows or hides.
	/// </summary>
	public interface ICustomBaseAnim
	{
		void Initialise();
		void Show(float delay);
		void Hide(float delay);
	}
}
