/*
 * Message carrying an exit flag and a float surfaceWaveHeight value.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPlayerHitPool : Message { 
		public bool exit;
		public float surfaceWaveHeight;
	}
}
