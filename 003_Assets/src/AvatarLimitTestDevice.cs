/*
 * Spawns copies of a prefab at random points under this object and removes them oldest first, to
 * load a scene with a changing number of avatars. When useDebugKey is set, Update drives both
 * actions: keypad keys in the editor, or the left-hand grip and trigger on device. Each frame it
 * also writes the live count to an optional text label.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarLimitTestDevice : MonoBehaviour 
{
    public GameObject testedAvatarPrefab;

    /// <summary>
    /// Instances kept in creation order, so index 0 is always the oldest and is the one
    /// DeleteAvatar removes.
    /// </summary>
    private List<GameObject> testedAvatars = new List<GameObject>();
    public float positionRandomMinX = -5.0f;
    public float positionRandomMaxX = 5.0f;
    public float positionRandomMinZ = -5.0f;
    public float positionRandomMaxZ = 5.0f;
    public float positionRandomHeightOffset = 0.0f;

    public bool useDebugKey = false;

    public Text avatarNumberText;
    public Vector3 avatarNumberTextPosition = Vector3.zero;
    
    void AddAvatar()
    {
        if(testedAvatarPrefab == null)
        {
            return;
        }
        GameObject testedAvatar = GameObject.Instantiate(testedAvatarPrefab);
        testedAvatar.transform.parent = transform;
        testedAvatar.transform.localPosition = Vector3.zero;

        // X and Z are drawn from the configured ranges and Y is fixed at the height offset, so the
        // defaults place avatars in a 10 by 10 square at height 0.
        testedAvatar.transform.position = new Vector3(UnityEngine.Random.Range(positionRandomMinX, positionRandomMaxX), positionRandomHeightOffset, UnityEngine.Random.Range(positionRandomMinZ, positionRandomMaxZ));
        testedAvatars.Add(testedAvatar);
    }

    void DeleteAvatar()
    {
        // On an empty list a delete press does nothing.
        if(testedAvatars.Count > 0)
        {
            Destroy(testedAvatars[0]);
            testedAvatars.RemoveAt(0);
        }
    }

    void Update()
    {
        //Debug key code
        if(useDebugKey)
        {
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.Keypad6))
                {
                    AddAvatar();
                }
                else if (Input.GetKeyDown(KeyCode.Keypad4))
                {
                    DeleteAvatar();
                }
            }
            else
            {
                if(CommonComponent.VRSystem.instance.Input.GetPressDown(CommonComponent.ButtonId.GRIP, CommonComponent.Hand.LEFT))
                {
                    AddAvatar();
                }
                else if (CommonComponent.VRSystem.instance.Input.GetPressDown(CommonComponent.ButtonId.TRIGGER, CommonComponent.Hand.LEFT))
                {
                    DeleteAvatar();
                }
            }
        }

        //Refresh UI
        if(avatarNumberText != null)
        {
            // The label is moved to the fixed world position on every frame.
            avatarNumberText.transform.position = avatarNumberTextPosition;
            avatarNumberText.text = testedAvatars.Count.ToString();
        }
    }
}
