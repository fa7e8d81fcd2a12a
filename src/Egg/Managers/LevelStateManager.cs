/*
 * Declares a plain class, not a component, with no members.
 */
using Egg.Characters;
using Egg.Messages;
using SollaVik;

namespace Egg.Managers
{
    public class LevelStateManager
    {
	}
}
