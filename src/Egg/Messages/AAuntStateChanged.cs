/*
 * Message naming only the aunt GameObject; no state value is carried with it.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AAuntStateChanged : Message {
		public GameObject aunt;
	}
}
