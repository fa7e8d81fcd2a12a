/*
 * Message carrying three world positions: an entry point and left- and right-facing ones.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPlayerTeleportInStart : Message { 
		public Vector3 worldPositionEnter;
		public Vector3 worldPositionFacingLeft;
		public Vector3 worldPositionFacingRight;
	}
}
