/*
 * Adds a component to a GameObject while the object is deactivated, so the setup callback runs
 * before Unity calls the component's Awake and OnEnable, then restores the object's original
 * active state.
 */
using System;
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
public static class GameObjectUtil {
    public static T AddComponentWithInit<T>(GameObject obj, Action<T> onInit) where T : Component {
        var activeSelf = obj.activeSelf;
        obj.SetActive(false);
        var comp = obj.AddComponent<T>();
        onInit?.Invoke(comp);
        obj.SetActive(activeSelf);
        return comp;
    }

    public static T AddComponentWithInitUnderParent<T>(GameObject parentObj, Action<T> onInit) where T : Component {
        // Creates a new GameObject under the parent's transform and adds the component to it the
        // same way.
        return AddComponentWithInit<T>(new GameObject { transform = { parent = parentObj.transform } }, onInit);
    }
}
}
