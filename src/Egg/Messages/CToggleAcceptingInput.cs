/*
 * Message with one bool, isAcceptingInput, covering both enabling and disabling.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CToggleAcceptingInput : Message { 
		public bool isAcceptingInput;
	}
}
