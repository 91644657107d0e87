// Stand-in for iTween's iTween class (MoveTo, ScaleTo, Stop, Count and its ease types).
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic, easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint, easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc, linear, spring, easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack,
        easeInOutBack, easeInElastic, easeOutElastic, easeInOutElastic, punch
    }

    // No animation here: a tween sets its end value at once, so no tween is ever running.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null || !args.Contains("position")) return;
        Vector3 position = (Vector3)args["position"];
        if (IsLocal(args)) target.transform.localPosition = position;
        else target.transform.position = position;
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null || !args.Contains("scale")) return;
        target.transform.localScale = (Vector3)args["scale"];
    }

    public static void Stop(GameObject target) { }

    public static int Count(GameObject target) => 0;

    private static bool IsLocal(Hashtable args) => args.Contains("islocal") && args["islocal"] is bool b && b;
}
