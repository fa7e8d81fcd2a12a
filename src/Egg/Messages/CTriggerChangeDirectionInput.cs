/*
 * Message with one bool, isKeyDown, so press and release share a type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerChangeDirectionInput : Message { 
		public bool isKeyDown;
	}
}
