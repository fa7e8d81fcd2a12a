/*
 * Message carrying an integer direction; its encoding isn't defined here.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPlayerChangeDirection : Message { 
		public int direction;
	}
}
