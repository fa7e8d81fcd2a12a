/*
 * Message with an isKeyDown bool; press and release both use this type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerLeftInput : Message { 
		public bool isKeyDown;
	}
}
