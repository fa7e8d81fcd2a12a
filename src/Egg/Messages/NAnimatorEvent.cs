/*
 * Message pairing a target GameObject with a CharacterAnimatorEvent; same shape as
 * AAnimatorSimpleEvent.
 */
using UnityEngine;
using SollaVik;
using Egg.AnimatorUtilities;

namespace Egg.Messages {
	public class NAnimatorEvent : Message { 
		
		public GameObject target;
		public CharacterAnimatorEvent animEvent;

	}	
}
