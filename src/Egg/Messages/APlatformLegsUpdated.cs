/*
 * Message pairing a target Transform with a boolean standing flag field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class APlatformLegsUpdated : Message { 
		public Transform target;
		public bool standing;
	}
}
