/*
 * Message carrying one CharacterStates value and no reference to any character.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	public class NAnimationStateTrigger : Message { 
		public CharacterStates state;
	}
}
