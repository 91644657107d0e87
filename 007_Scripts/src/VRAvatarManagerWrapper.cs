/*
 * Empty subclass of VRAvatarManager that adds no members.
 */
using System;
using VRAvatar;
using Object = UnityEngine.Object;

public class VRAvatarManagerWrapper : VRAvatarManager
{
    
}
