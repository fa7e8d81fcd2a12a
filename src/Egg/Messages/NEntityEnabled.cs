/*
 * Message carrying one Entity reference; same shape as NEntityDisabled.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NEntityEnabled : Message { 
		public Entity entity;
	}
}
