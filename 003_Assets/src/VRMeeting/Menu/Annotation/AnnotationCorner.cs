/*
 * Annotation corners indexed zero to three; Max equals four, the corner count.
 */
using CommonComponent;
using System;
using UnityEngine;
using Math = UnityEngine.Mathf;

namespace VRMeeting.Menu.Annotation
{
    public enum AnnotationCorner
    {
        UpperLeft = 0,
        UpperRight,
        BottomLeft,
        BottomRight,
        Max
    }
}
