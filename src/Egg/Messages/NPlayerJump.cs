using UnityEngine;
using SollaVik;
using Egg.Characters;

namespace Egg.Messages {
	/// <summary>
	/// No fields, so the jumping character is not identified.
	/// </summary>
	public class NPlayerJump : Message { 
		// message that character jump
	}
}
