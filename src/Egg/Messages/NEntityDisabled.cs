/*
 * Message carrying one Entity reference as its only public field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NEntityDisabled : Message { 
		public Entity entity;
	}
}
