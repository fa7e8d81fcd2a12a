/*
 * Message carrying a world position, left- and right-facing positions, and a hasDied flag.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPlayerTeleportTimeOut : Message { 
		public Vector3 worldPosition;
		public Vector3 worldPositionFacingLeft;
		public Vector3 worldPositionFacingRight;
		public bool hasDied;
	}
}
