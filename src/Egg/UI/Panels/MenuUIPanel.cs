/*
 * Declares a panel that adds nothing to BasePanel.
 */
namespace Egg.UI.Panels
{
    public class MenuUIPanel : BasePanel
    {
    }
}
