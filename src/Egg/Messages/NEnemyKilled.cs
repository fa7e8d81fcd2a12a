/*
 * Message carrying the Enemy component concerned as its single public field.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	public class NEnemyKilled : Message { 
		public Enemy enemy;
	}
}
