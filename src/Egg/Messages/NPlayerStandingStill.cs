using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	/// <summary>
	/// duration is a plain float; no unit or range is enforced.
	/// </summary>
	public class NPlayerStandingStill : Message { 
		// message that character has been inactive for a period
		public float duration;
	}
}
