/*
 * Message with one bool, paused, so one type covers both pausing and unpausing.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class APauseUnpause : Message { 
		public bool paused;
	}
}
