/*
 * Message carrying one integer, totalNumLives, and no current-lives count.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CBossLivesShowUI : Message { 
		public int totalNumLives;
	}
}
