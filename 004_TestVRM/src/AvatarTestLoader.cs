/*
 * Generates one avatar at startup from avatar data stored in a text asset, then hands it to the
 * shared avatar creator with the chosen level of detail and control type. The creator reports back
 * through a success or a failure callback. On success the generated object is kept in avatarObj
 * for inspection. When the control type is six-point Vive tracking, the avatar's controller is
 * also pointed at the headset and hand transforms assigned in the Inspector.
 */
using UnityEngine;
using System;
using VRAvatar;
using VRAvatar.AvatarData;
using VRAvatar.AvatarCreator;

public class AvatarTestLoader : MonoBehaviour
{
    [Header("VR Object Referenece")]
    [SerializeField] Transform hmdTransfrom;
    [SerializeField] Transform leftControllerTransform;
    [SerializeField] Transform rightControllerTransform;

    [Header("Avatar Generate Type")]
    [SerializeField] TextAsset textAssetAvatarData;
    [SerializeField] AvatarType avatarType;

    [SerializeField] AvatarControlType controlType = AvatarControlType.Static;
    [SerializeField] AvatarGenerateLod lod = AvatarGenerateLod.High;

    [Header("Debug Information")]
    [SerializeField] GameObject avatarObj;

    void Start()
    {
        GenerateAvatar();
    }

    void GenerateAvatar()
    {
        long avatarIndex = 123;
        // The data is built from the text asset and constructed as UMA here, while the
        // VRAvatarData below is given the avatarType set in the Inspector.
        var avatarData = new VRAvatarIndexWithModelData(0, textAssetAvatarData.text);
        avatarData.ConstructAvatarData(AvatarType.UMA);

        var vrAvatarData = new VRAvatarData(avatarIndex, null, null, avatarType, avatarData);
        // The avatar is not returned from this call, so avatarObj stays empty until OnSuccess
        // runs.
        AvatarCreatorManager.Instance.Generator.GenerateAvatar(vrAvatarData, lod, OnSuccess, OnFailed, controlType);
    }

    void OnSuccess(AvatarBase targetAvatarBase)
    {
        Debug.Log("[AvatarTestLoader] Avatar generate success!");

        // Only six-point tracker mode looks up the controller and assigns the origin transforms;
        // the default Static mode and other types skip this.
        if(controlType == AvatarControlType.ViveTracker6Points)
        {
            var vrAvatarController = targetAvatarBase.gameObject.GetComponent<VRAvatarController>();
            vrAvatarController.OriginHmd = hmdTransfrom;
            vrAvatarController.OriginLeftController = leftControllerTransform;
            vrAvatarController.OriginRightController = rightControllerTransform;
        }

        avatarObj = targetAvatarBase.gameObject;
    }

    void OnFailed(string msg)
    {
        Debug.LogError("[AvatarTestLoader] OnFailed:" + msg);
    }
}
