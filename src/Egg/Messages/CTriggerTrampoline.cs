/*
 * Message carrying launchPos and jumpDistance vectors plus an isDirectionFixed flag.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerTrampoline : Message { 
		public Vector2 launchPos;
		public Vector2 jumpDistance;
		public bool isDirectionFixed;
	}
}
