/*
 * Message carrying a PlayerController reference as its single public field.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters.Player;

namespace Egg.Messages {
	public class NRegisterPlayer : Message { 
		public PlayerController player;
	}
}
