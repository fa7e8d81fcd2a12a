/*
 * Message whose only payload is the target Transform it is about.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ACoinPickup : Message { 
		public Transform target;
	}
}
