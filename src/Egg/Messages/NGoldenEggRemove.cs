/*
 * Message carrying one integer eggIndex; its range isn't checked here.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NGoldenEggRemove : Message { 
		public int eggIndex;
	}
}
