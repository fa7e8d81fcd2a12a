/*
 * Message with a single public field naming the aunt GameObject involved.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AAuntGlassBreak : Message {
		public GameObject aunt;
	}
}
