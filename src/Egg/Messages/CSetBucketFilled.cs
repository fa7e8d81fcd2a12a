/*
 * Message carrying one integer size; its accepted range isn't enforced here.
 */
using UnityEngine;
using SollaVik;
namespace Egg.Messages {
	public class CSetBucketFilled : Message { 
		public int size;
	}
}
