/*
 * Message carrying one integer, cut; its range is not checked here.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AIntroCameraCut : Message { 
		public int cut;
	}
}
