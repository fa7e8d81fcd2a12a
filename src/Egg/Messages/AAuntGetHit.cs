/*
 * Message holding one aunt GameObject field and nothing else to read.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AAuntGetHit : Message {
		public GameObject aunt;
	}
}
