/*
 * Empty Message subclass; no data travels with it beyond its type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerAbilityEggCrack : Message { 
	}
}
