/*
 * Message pairing a source Character with a Vector2 jumpDistance value.
 */
using UnityEngine;
using SollaVik;
using Egg.CharacterController;

namespace Egg.Messages {
	public class CTriggerPlayerStunBounce : Message { 
		public Character source;
		public Vector2 jumpDistance;
	}
}
