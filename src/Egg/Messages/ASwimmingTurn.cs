/*
 * Message holding a Character and its CharacterID; same shape as ASwimming.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;
using Egg.Characters;

namespace Egg.Messages {
	public class ASwimmingTurn : Message {
		public Character character;
		public CharacterID characterID;
	}
}
