/*
 * Field-less Message subclass that signals by its type and nothing else.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CShowSkipIntroButton : Message { 
	}
}
