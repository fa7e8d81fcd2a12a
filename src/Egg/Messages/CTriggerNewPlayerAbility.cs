/*
 * Message carrying an AbilityEnemy value as its single public field of data.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	public class CTriggerNewPlayerAbility : Message { 
		public AbilityEnemy abilityEnemy;
	}
}
