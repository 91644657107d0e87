// Stand-in for the Dynamic Bone asset's DynamicBone component (hair and cloth bone physics).
using UnityEngine;

/// <summary>Bone-chain physics on a transform hierarchy; plain here: the component is only switched on and off.</summary>
public class DynamicBone : MonoBehaviour
{
}
