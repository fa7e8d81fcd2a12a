/*
 * Message carrying duration, egg and coin counts, timeScore, numStars, and secret and best flags.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPostScore : Message { 
		public float duration;
		public int numGoldenEggs;
		public int numCoins;
		public float timeScore;
		public int numStars;
		public bool hasFoundSecret;
		public bool newBest;
	}
}
