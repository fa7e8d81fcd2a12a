/*
 * Message carrying one Renderer reference as its single public field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NRegisterPukeRenderer : Message { 
		public Renderer renderer;
	}
}
