/*
 * Message carrying the bullet GameObject as its only public field of data.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AHomingMissileFired : Message {
		public GameObject bullet;
	}
}
