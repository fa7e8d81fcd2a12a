/*
 * Message carrying the Enemy component concerned; same shape as NEnemyKilled.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	public class NEnemyRespawned : Message { 
		public Enemy enemy;
	}
}
