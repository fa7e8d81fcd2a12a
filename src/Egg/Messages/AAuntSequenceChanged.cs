/*
 * Message naming only the aunt GameObject; the new sequence itself isn't included.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AAuntSequenceChanged : Message {
		public GameObject aunt;
	}
}
