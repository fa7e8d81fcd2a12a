/*
 * Message with one bool, isKeyDown, distinguishing press from release in one type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerJumpInput : Message { 
		public bool isKeyDown;
	}
}
