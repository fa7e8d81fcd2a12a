/*
 * Message carrying one float, fillValue, with no range enforced here.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerPlayerPoolBounce : Message { 
		public float fillValue;
	}
}
