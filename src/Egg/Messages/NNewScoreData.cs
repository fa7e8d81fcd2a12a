/*
 * Message carrying a float duration plus golden egg and coin counts.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NNewScoreData : Message { 
		public float duration;
		public int numGoldenEggs;
		public int numCoins;
	}
}
