/*
 * Resizes a BoxCollider to the RectTransform's width and height, with a fixed depth of 1, whenever
 * the rect's dimensions change.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class KeyboardDynamicCollider : UIBehaviour
{
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private BoxCollider targetCollider;

    protected override void OnRectTransformDimensionsChange()
    {
        targetCollider.size = new Vector3(rectTransform.rect.width, rectTransform.rect.height, 1);
    }
}
