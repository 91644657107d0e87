using CommonComponent;
using UnityEngine;

namespace VRMeeting.ObjectInteraction
{
    /// <summary>
    /// A basketball of the room: picked up and thrown by the player, and put back to its place on the shelf
    /// when it has been left alone for a while.
    /// </summary>
    public class Basketball : MonoBehaviour
    {
        [SerializeField]
        private float secondsToRespawn = 20.0f;

        private Vector3 spawnPosition;
        private Quaternion spawnRotation;
        private bool isHeld = false;
        private bool isAway = false;
        private float idleTimer = 0f;

        public bool IsHeld => isHeld;

        private void Awake()
        {
            // The return pose is captured once here, so later moves never change where the ball
            // goes back.
            spawnPosition = transform.position;
            spawnRotation = transform.rotation;
        }

        public void OnPicked()
        {
            isHeld = true;
            isAway = true;
            idleTimer = 0f;
            EventBus.TriggerEvent(new PickBasketballEvent(gameObject));
        }

        public void OnReleased()
        {
            isHeld = false;
            // isAway stays set, so each release restarts the idle countdown from zero.
            idleTimer = 0f;
            EventBus.TriggerEvent(new ReleaseBasketballEvent());
        }

        public void Respawn()
        {
            isHeld = false;
            isAway = false;
            idleTimer = 0f;
            transform.position = spawnPosition;
            transform.rotation = spawnRotation;
            Rigidbody body = GetComponent<Rigidbody>();
            // Without a Rigidbody only the pose is reset.
            if (body != null)
            {
                body.velocity = Vector3.zero;
                body.angularVelocity = Vector3.zero;
            }
            EventBus.TriggerEvent(new RespawnBasketballEvent(gameObject));
        }

        private void Update()
        {
            // The countdown runs only after a first pick and while not held; a zero or negative
            // secondsToRespawn turns respawning off.
            if (!isAway || isHeld || secondsToRespawn <= 0f)
            {
                return;
            }
            idleTimer += Time.deltaTime;
            if (idleTimer >= secondsToRespawn)
            {
                Respawn();
            }
        }
    }
}
