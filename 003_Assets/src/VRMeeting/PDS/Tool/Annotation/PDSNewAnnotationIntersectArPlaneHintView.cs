using UnityEngine;

namespace VRMeeting.PDS.Tool.Annotation
{
    // The outline shown on an AR plane where the dragged annotation would dock, sized like the annotation.
    public class PDSNewAnnotationIntersectArPlaneHintView : MonoBehaviour
    {
        [SerializeField]
        private Transform bgUpperLeft;
        [SerializeField]
        private Transform bgUpper;
        [SerializeField]
        private Transform bgUpperRight;
        [SerializeField]
        private Transform bgLeft;
        [SerializeField]
        private Transform bgCenter;
        [SerializeField]
        private Transform bgRight;
        [SerializeField]
        private Transform bgBottomLeft;
        [SerializeField]
        private Transform bgBottom;
        [SerializeField]
        private Transform bgBottomRight;

        /// <summary>
        /// World-space size of one corner unit. Corner coordinates are multiplied by this to get
        /// local positions.
        /// </summary>
        public readonly float BgOneUnit = 0.12f;

        /// <summary>
        /// These start equal to the default note corners. A first call with (-5,5),(5,-5) therefore
        /// returns early and leaves the prefab's own layout in place.
        /// </summary>
        private Vector2 bgUpperLeftCorner = new Vector2(-5, 5);
        private Vector2 bgBottomRightCorner = new Vector2(5, -5);

        /// <summary>
        /// Lays out a nine-piece frame from corner coordinates given in units. Runs every frame
        /// during drag or scale, so unchanged corners return early.
        /// </summary>
        public void SetBgCorner(Vector2 inUpperLeft, Vector2 inBottomRight)
        {
            if ((inUpperLeft == bgUpperLeftCorner) && (inBottomRight == bgBottomRightCorner))
            {
                return;
            }
            bgUpperLeftCorner = inUpperLeft;
            bgBottomRightCorner = inBottomRight;

            // Centre in local space. Example: corners (-5,5) and (3,-3) give centre x =
            // (-5+3)*0.12/2 = -0.12 and y = (5-3)*0.12/2 = 0.12.
            float tempCenterX = (bgUpperLeftCorner.x + bgBottomRightCorner.x) * BgOneUnit / 2.0f;
            float tempCenterY = (bgUpperLeftCorner.y + bgBottomRightCorner.y) * BgOneUnit / 2.0f;
            // Edge and centre pieces span the distance between corners minus one unit. The same
            // example gives width 3-(-5)-1 = 7 and height 5-(-3)-1 = 7. Default corners give 9 and
            // 9.
            float tempWidth = bgBottomRightCorner.x - bgUpperLeftCorner.x - 1;
            float tempHeight = bgUpperLeftCorner.y - bgBottomRightCorner.y - 1;

            SetPart(bgUpperLeft, new Vector3(bgUpperLeftCorner.x * BgOneUnit, bgUpperLeftCorner.y * BgOneUnit, 0), Vector3.one);
            SetPart(bgUpper, new Vector3(tempCenterX, bgUpperLeftCorner.y * BgOneUnit, 0), new Vector3(tempWidth, 1, 1));
            SetPart(bgUpperRight, new Vector3(bgBottomRightCorner.x * BgOneUnit, bgUpperLeftCorner.y * BgOneUnit, 0), Vector3.one);

            SetPart(bgLeft, new Vector3(bgUpperLeftCorner.x * BgOneUnit, tempCenterY, 0), new Vector3(tempHeight, 1, 1));
            SetPart(bgCenter, new Vector3(tempCenterX, tempCenterY, 0), new Vector3(tempWidth, tempHeight, 1));
            SetPart(bgRight, new Vector3(bgBottomRightCorner.x * BgOneUnit, tempCenterY, 0), new Vector3(tempHeight, 1, 1));

            SetPart(bgBottomLeft, new Vector3(bgUpperLeftCorner.x * BgOneUnit, bgBottomRightCorner.y * BgOneUnit, 0), Vector3.one);
            SetPart(bgBottom, new Vector3(tempCenterX, bgBottomRightCorner.y * BgOneUnit, 0), new Vector3(tempWidth, 1, 1));
            SetPart(bgBottomRight, new Vector3(bgBottomRightCorner.x * BgOneUnit, bgBottomRightCorner.y * BgOneUnit, 0), Vector3.one);
        }

        /// <summary>
        /// Pieces not assigned in the Inspector are skipped.
        /// </summary>
        private void SetPart(Transform inPart, Vector3 inLocalPos, Vector3 inLocalScale)
        {
            if (null == inPart)
            {
                return;
            }
            inPart.localPosition = inLocalPos;
            // A scale equal to Vector3.one is never written. Corner pieces therefore keep their
            // prefab scale, and an edge set to length 1 keeps its previous scale.
            if (inLocalScale != Vector3.one)
            {
                inPart.localScale = inLocalScale;
            }
        }
    }
}
