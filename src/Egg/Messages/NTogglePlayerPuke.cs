/*
 * Message pairing a PukeType with an isStarting flag for both directions.
 */
using UnityEngine;
using SollaVik;
using Egg.Puke;

namespace Egg.Messages {
	public class NTogglePlayerPuke : Message { 
		public PukeType pukeType;
		public bool isStarting;
	}
}
