/*
 * Declares a MonoBehaviour component type with no fields or methods.
 */
using Egg.Managers;
using Egg.Messages;
using UnityEngine;
using UnityEngine.UI;
using SollaVik;
using Fabric;
using Egg.Characters.Player;

namespace Egg.Managers
{
    public class LevelManager : MonoBehaviour
	{

	}
}
