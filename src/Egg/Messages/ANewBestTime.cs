/*
 * Payload-free message; no time value itself is carried with it.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ANewBestTime : Message { 
	}
}
