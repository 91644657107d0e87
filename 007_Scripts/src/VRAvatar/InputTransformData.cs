/*
 * Component holding an optional timestamp, null until something assigns one.
 */
using UnityEngine;

namespace VRAvatar
{
	public class InputTransformData : MonoBehaviour
	{
		public long? Timestamp;
	}
}
