/*
 * Message carrying only the target Transform, with no other accompanying data.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ASecretPathActivated : Message { 
		public Transform target;
	}
}
