/*
 * Message whose only payload is the muzzle GameObject it names.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AAuntBulletFire : Message {
		public GameObject muzzle;
	}
}
