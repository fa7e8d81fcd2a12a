/*
 * Message bundling a Character, its CharacterID, a CharacterStates value and a PukeType, all
 * public fields.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;
using Egg.Characters;
using Egg.Puke;

namespace Egg.Messages {
	public class ACharacterAnimationStarted : Message {
		public Character character;
		public CharacterID id;
		public CharacterStates state;
		public PukeType pukeType;
	}
}
