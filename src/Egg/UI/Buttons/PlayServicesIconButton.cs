/*
 * A LabelButton whose Show override only forwards to the base Show.
 */
namespace Egg.UI.Buttons
{
    public class PlayServicesIconButton : LabelButton
    {
        public override void Show(float delay = 0)
        {
            base.Show(delay);
        }
    }
}
