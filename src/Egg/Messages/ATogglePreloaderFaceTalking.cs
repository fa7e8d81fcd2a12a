/*
 * Message with one bool, isTalking, so one type switches both ways.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ATogglePreloaderFaceTalking : Message { 
		public bool isTalking;
	}
}
