/*
 * Message carrying one CompletionistTypes value to register, and nothing else.
 */
using UnityEngine;
using SollaVik;
using Egg.Managers;

namespace Egg.Messages {
	public class NRegisterCompletionistElement : Message { 
		public CompletionistTypes type;
	}
}
