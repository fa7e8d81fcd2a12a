/*
 * Message carrying the grip GameObject as its only public field of data.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CTriggerGrip : Message { 
		public GameObject grip;
	}
}
