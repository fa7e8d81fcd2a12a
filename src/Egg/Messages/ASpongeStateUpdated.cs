/*
 * Message pairing a target Transform with a SpongeState value from PukeToGrow.
 */
using UnityEngine;
using SollaVik;

using PukeToGrow;

namespace Egg.Messages {
	public class ASpongeStateUpdated : Message { 
		public Transform target;
		public SpongeState state;
	}
}
