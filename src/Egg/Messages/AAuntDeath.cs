/*
 * Message whose only payload is the aunt GameObject it refers to.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AAuntDeath : Message {
		public GameObject aunt;
	}
}
