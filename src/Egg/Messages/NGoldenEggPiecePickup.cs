/*
 * Message carrying an integer eggIndex and an isFirstPiece flag together.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NGoldenEggPiecePickup : Message { 
		public int eggIndex;
		public bool isFirstPiece;
	}
}
