/*
 * Message pairing a source GameObject with a KillType value named killtype.
 */
using UnityEngine;
using SollaVik;
using Egg.Characters.Player;

namespace Egg.Messages {
	public class CTriggerPlayerDeath : Message { 
		public GameObject source;
		public KillType killtype;
	}
}
