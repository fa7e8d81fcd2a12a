/*
 * Message carrying one Transform, in a field that is itself named transform.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NRegisterPukePoint : Message { 
		public Transform transform;
	}
}
