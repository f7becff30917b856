/*
 * Declares an empty MathUtil class in the LordeTra namespace, with no members.
 */
using UnityEngine;

namespace LordeTra
{
	public class MathUtil
	{
	}
}
