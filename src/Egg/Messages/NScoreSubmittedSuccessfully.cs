/*
 * Message carrying a levelID string as its single public field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NScoreSubmittedSuccessfully : Message { 
		public string levelID;
	}
}
