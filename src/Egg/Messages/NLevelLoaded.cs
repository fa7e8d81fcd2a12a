/*
 * Marker message with no payload; receivers learn nothing beyond its type.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class NLevelLoaded : Message { 
	}
}
