/*
 * Message carrying a single target Transform field and no other data.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AGoldenEggPickup : Message { 
		public Transform target;
	}
}
