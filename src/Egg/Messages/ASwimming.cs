/*
 * Message holding a Character and its CharacterID, with no extra swim data.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;
using Egg.Characters;

namespace Egg.Messages {
	public class ASwimming : Message {
		public Character character;
		public CharacterID characterID;
	}
}
