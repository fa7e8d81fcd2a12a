/*
 * Marker message with no payload; only the type is meaningful to receivers.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CSkipIntro : Message { 
	}
}
