/*
 * Moves the object in world space each frame, optionally along a fixed direction and always by the
 * Horizontal and Vertical input axes mapped to X and Z.
 */
using UnityEngine;

namespace VRAvatarDevelop
{
    public class VRAvatarKeyboardController : MonoBehaviour
    {
        public Vector3 direction = Vector3.forward;
        public float speed = 0.5f;
        public bool autoWalk = false;

        // Update is called once per frame
        void Update()
        {
            if (autoWalk)
            {
                transform.position += direction * speed * Time.deltaTime;
            }

            float horizontal = Input.GetAxis("Horizontal");
            float vertical = Input.GetAxis("Vertical");

            Vector3 v = new Vector3(horizontal, 0, vertical);
            // Both motions use the same speed; full forward input at speed 0.5 covers 0.5 units
            // per second.
            transform.position += v * speed * Time.deltaTime;
        }
    }
}
