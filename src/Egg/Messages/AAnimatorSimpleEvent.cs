/*
 * Message pairing a target GameObject with a CharacterAnimatorEvent, without any character
 * reference.
 */
using UnityEngine;
using SollaVik;
using Egg.AnimatorUtilities;

namespace Egg.Messages {
	public class AAnimatorSimpleEvent : Message { 
		
		public GameObject target;
		public CharacterAnimatorEvent animEvent;

	}	
}
