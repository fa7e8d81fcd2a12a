/*
 * Message bundling a Character, its CharacterID, a PukeType and a vertical velocity value.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;
using Egg.Characters;
using Egg.Puke;

namespace Egg.Messages {
	public class AWallSliding : Message {
		public Character character;
		public CharacterID characterID;
		public PukeType pukeType;
		public float velocityY;
	}
}
