/*
 * Message holding a position, a squareDistance and a count array preallocated with five slots.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class QGetGroundPuke : Message { 
		public Vector2 position;
		public float squareDistance;
		public int[] count = new int[5];
	}
}
