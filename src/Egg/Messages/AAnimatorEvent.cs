/*
 * Message data holding a Character, its CharacterID and a CharacterAnimatorEvent, all as public
 * fields.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;
using Egg.Characters;
using Egg.AnimatorUtilities;

namespace Egg.Messages {
	public class AAnimatorEvent : Message { 
		
		public Character character;
		public CharacterID characterID;
		public CharacterAnimatorEvent animEvent;

	}	
}
