/*
 * Message carrying a PukeType together with a float jetpackDuration value.
 */
using UnityEngine;
using SollaVik;
using Egg.Puke;

namespace Egg.Messages {
	public class CChangePukeType : Message { 
		public PukeType type;
		public float jetpackDuration;
	}
}
