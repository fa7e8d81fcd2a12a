/*
 * Message with one bool, isStarting, so true and false share one type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AToggleScoreTimeTicking : Message { 
		public bool isStarting;
	}
}
