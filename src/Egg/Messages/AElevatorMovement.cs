/*
 * Message pairing a target Transform with a boolean moving flag field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AElevatorMovement : Message { 
		public Transform target;
		public bool moving;
	}
}
