/*
 * Message naming a music track by string, defaulting to "Laboratorium" when unset.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ATriggerMusic : Message { 
		public string track = "Laboratorium";
	}
}
