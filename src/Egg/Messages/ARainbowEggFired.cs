/*
 * Message carrying the bullet GameObject as its single public field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ARainbowEggFired : Message {
		public GameObject bullet;
	}
}
