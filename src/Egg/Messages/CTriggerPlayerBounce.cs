/*
 * Message carrying the source Character as its single public field.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;

namespace Egg.Messages {
	public class CTriggerPlayerBounce : Message { 
		public Character source;
	}
}
