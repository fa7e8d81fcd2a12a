/*
 * Message pairing a target Transform with a SpongeFace value from PukeToGrow.
 */
using UnityEngine;
using SollaVik;

using PukeToGrow;
namespace Egg.Messages {
	public class ASpongeFaceUpdated : Message { 
		public Transform target;
		public SpongeFace face;
	}
}
