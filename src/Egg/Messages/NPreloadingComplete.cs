/*
 * Empty Message subclass; its type alone is the completion signal.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NPreloadingComplete : Message { 
	}
}
