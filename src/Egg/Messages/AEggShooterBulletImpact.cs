/*
 * Message carrying a reference to the EggShooterBullet component itself, not a GameObject.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters.Objects;

namespace Egg.Messages {
	public class AEggShooterBulletImpact : Message {
		public EggShooterBullet bullet;
	}
}
