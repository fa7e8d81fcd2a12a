/*
 * Message pairing a target GameObject with a plain AnimatorEvent, not CharacterAnimatorEvent.
 */
using UnityEngine;
using SollaVik;
using Egg.AnimatorUtilities;

namespace Egg.Messages {
	public class NSimpleAnimatorEvent : Message { 
		
		public GameObject target;
		public AnimatorEvent animEvent;

	}	
}
