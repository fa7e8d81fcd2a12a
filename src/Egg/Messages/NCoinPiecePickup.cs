/*
 * Message with a single bool field, isFirstPiece, and no coin reference.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NCoinPiecePickup : Message { 
		public bool isFirstPiece;
	}
}
