/*
 * Field-less message declared without UnityEngine; its type alone signals.
 */
using SollaVik;

namespace Egg.Messages
{
	public class NTextManagerLoadComplete : Message 
	{ 
	}
}
