/*
 * Message carrying numLives alongside totalNumLives, both plain integers, unchecked for range.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CBossLivesUpdateUI : Message { 
		public int numLives;
		public int totalNumLives;
	}
}
