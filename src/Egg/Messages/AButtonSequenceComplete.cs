/*
 * Message carrying the target Transform as its single public field of data.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AButtonSequenceComplete : Message { 
		public Transform target;
	}
}
