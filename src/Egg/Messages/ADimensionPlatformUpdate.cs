/*
 * Message pairing a target Transform with a boolean status flag field.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class ADimensionPlatformUpdate : Message { 
		public Transform target;
		public bool status;
	}
}
