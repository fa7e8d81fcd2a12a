/*
 * Declares an enemy type that adds no members of its own to Enemy.
 */
using UnityEngine;
using Utils;
using SollaVik;
using Egg.AnimatorUtilities;
using Egg.Messages;
#region Egg
namespace Egg.Characters
{
    public class SpiderChick : Enemy
    {
        #region Members

        #endregion

        #region Properties

        #endregion

        #region Public methods

        #endregion
    }
}
#endregion
