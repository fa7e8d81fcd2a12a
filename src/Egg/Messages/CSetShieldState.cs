/*
 * Message with a bool state that defaults to true when not assigned.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CSetShieldState : Message { 
		public bool state = true;
	}
}
