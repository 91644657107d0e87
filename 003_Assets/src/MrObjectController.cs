/*
 * Hides the object it is attached to as soon as the component starts.
 */
using UnityEngine;

public class MrObjectController : MonoBehaviour
    {
        private void Start()
        {
            gameObject.SetActive(false);
        }
    }
