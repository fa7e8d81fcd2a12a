/*
 * Message bundling a Character, its CharacterID and the PukeType stored in groundPuke.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;
using Egg.Characters;
using Egg.Puke;

namespace Egg.Messages {
	public class AFootstep : Message {
		public Character character;
		public CharacterID characterID;
		public PukeType groundPuke;
	}
}
