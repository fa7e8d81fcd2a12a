/*
 * Empty Message subclass that signals by type; it carries no data fields.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class AMiniGilbertJump : Message { 
	}
}
