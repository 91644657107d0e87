/*
 * Flies the camera's own transform from the keyboard and mouse, all in Update, so speeds are per
 * frame and not per second. By default the arrow keys and E/Q move it, A/D/W/S turn it, and
 * dragging with the right mouse button held also turns it. The = and - keys widen or narrow the
 * field of view, and 1 and 2 step the movement and keyboard-turn speeds down or up within the
 * serialized bounds. Awake must run first to cache the Camera that RequireComponent guarantees.
 */
using UnityEngine;

namespace VRMeeting.DebugFunctions
{
	[RequireComponent(typeof(Camera))]
	public class CameraController : MonoBehaviour
	{
		
		// Movement config
		[SerializeField]
		private KeyCode forwardKey = KeyCode.UpArrow;
		[SerializeField]
		private KeyCode backwardKey = KeyCode.DownArrow;
		[SerializeField]
		private KeyCode leftKey = KeyCode.LeftArrow;
		[SerializeField]
		private KeyCode rightKey = KeyCode.RightArrow;
		[SerializeField]
		private KeyCode upKey = KeyCode.E;
		[SerializeField]
		private KeyCode downKey = KeyCode.Q;

		// Rotation config
		[SerializeField]
		private KeyCode leftRotatingKey = KeyCode.A;
		[SerializeField]
		private KeyCode rightRotatingKey = KeyCode.D;
		[SerializeField]
		private KeyCode upRotatingKey = KeyCode.W;
		[SerializeField]
		private KeyCode downRotatingKey = KeyCode.S;

		[SerializeField]
		private KeyCode increaseFOVKey = KeyCode.Equals;
		[SerializeField]
		private KeyCode decreaseFOVKey = KeyCode.Minus;
		
		[SerializeField]
		private KeyCode slowKey = KeyCode.Alpha1;
		[SerializeField]
		private KeyCode speedKey = KeyCode.Alpha2;

		/// <summary>
		/// Upper and lower bounds for movementSensitivity; the slow and speed keys clamp to them
		/// after each step.
		/// </summary>
		[SerializeField]
		private float maxMovementSensitivity = 1.0f;
		[SerializeField]
		private float minMovementSensitivity = 0.001f;
		/// <summary>
		/// Per-axis bounds on keyboardRotationSensitivity, where x scales pitch and y scales yaw.
		/// </summary>
		[SerializeField]
		private Vector2 maxRotationSensitivity = new Vector2(0.5f, 0.5f);
		[SerializeField]
		private Vector2 minRotationSensitivity = new Vector2(0.01f, 0.01f);
		/// <summary>
		/// Used instead of the keyboard speeds while the right mouse button is held, multiplying
		/// the raw mouse axis deltas rather than a fixed ±1.
		/// </summary>
		[SerializeField]
		private Vector2 mouseRotationSensitivity = new Vector2(2, 2);
		/// <summary>
		/// Amounts one press of the slow or speed key removes or adds: from the starting 0.02, ten
		/// presses of the slow key give 0.0, which clamps to 0.001.
		/// </summary>
		private float movementStep = 0.002f;
		private float rotationStep = 0.05f;

		/// <summary>
		/// World units moved per frame for each held movement key.
		/// </summary>
		private float movementSensitivity = 0.02f;
		// X, Y axis
		private Vector2 rotationSensitivity = new Vector2(0.5f, 0.5f);
		/// <summary>
		/// Starts at the 0.5 maximum, so the speed key has no effect on it until the slow key
		/// lowers it: one press gives 0.45, and ten presses give 0, which clamps to 0.01.
		/// </summary>
		private Vector2 keyboardRotationSensitivity = new Vector2(0.5f, 0.5f);

		/// <summary>
		/// Per-frame turn inputs, reset every frame before they are read: positive x is subtracted
		/// from the Euler x angle and pitches up, positive y yaws left.
		/// </summary>
		private float xAxisRotation;
		private float yAxisRotation;

		/// <summary>
		/// Degrees added or removed per frame while a field-of-view key is held; this script
		/// applies no range to the result.
		/// </summary>
		private float fOVSensitivity = 0.2f;
		private Camera targetCamera;

		private void Awake()
		{
			targetCamera = GetComponent<Camera>();
		}

		private void Update()
		{
			// The speed steps happen once per press (GetKeyDown), not while the key is held, and
			// movement and keyboard-turn speed always change together.
			if (Input.GetKeyDown(slowKey))
			{
				movementSensitivity -= movementStep;
				movementSensitivity = Mathf.Max(minMovementSensitivity, movementSensitivity);

				keyboardRotationSensitivity -= new Vector2(rotationStep, rotationStep);
				keyboardRotationSensitivity.x = Mathf.Max(minRotationSensitivity.x, keyboardRotationSensitivity.x);
				keyboardRotationSensitivity.y = Mathf.Max(minRotationSensitivity.y, keyboardRotationSensitivity.y);
			}

			if (Input.GetKeyDown(speedKey))
			{
				movementSensitivity += movementStep;
				movementSensitivity = Mathf.Min(maxMovementSensitivity, movementSensitivity);

				keyboardRotationSensitivity += new Vector2(rotationStep, rotationStep);
				keyboardRotationSensitivity.x = Mathf.Min(maxRotationSensitivity.x, keyboardRotationSensitivity.x);
				keyboardRotationSensitivity.y = Mathf.Min(maxRotationSensitivity.y, keyboardRotationSensitivity.y);
			}
			
			// Moves along the transform's own axes, so forward follows the current pitch; opposite
			// keys held together cancel out.
			if (Input.GetKey(forwardKey)){
				transform.position = transform.position + transform.forward * movementSensitivity;
			}
			if (Input.GetKey(backwardKey)){
				transform.position = transform.position - transform.forward * movementSensitivity;		 
			}
			if (Input.GetKey(upKey)){
				transform.position = transform.position + transform.up * movementSensitivity;
			}
			if (Input.GetKey(downKey)){
				transform.position = transform.position - transform.up * movementSensitivity;
			}
			if (Input.GetKey(rightKey)){
				transform.position = transform.position + transform.right * movementSensitivity;
			}
			if (Input.GetKey(leftKey)){
				transform.position = transform.position - transform.right * movementSensitivity;
			}
			
			xAxisRotation = 0f;
			yAxisRotation = 0f;
			// Rotating
			if (Input.GetMouseButton(1))
			{
				xAxisRotation = -Input.GetAxis("Mouse Y");
				yAxisRotation =  Input.GetAxis("Mouse X");;
				// With the default of 2 on each axis, mouse deltas turn the camera four times
				// faster than the starting keyboard speed of 0.5.
				rotationSensitivity = mouseRotationSensitivity;
			}
			else
			{
				rotationSensitivity = keyboardRotationSensitivity;

				// If both keys of a pair are held, right wins over left and up wins over down.
				if (Input.GetKey(rightRotatingKey))
				{
					yAxisRotation = -1.0f;
				}
				else if (Input.GetKey(leftRotatingKey))
				{
					yAxisRotation = 1.0f;
				}
				else
				{
					yAxisRotation = 0.0f;
				}

				if (Input.GetKey(upRotatingKey))
				{
					xAxisRotation = 1.0f;
				}
				else if (Input.GetKey(downRotatingKey))
				{
					xAxisRotation = -1.0f;
				}
				else
				{
					xAxisRotation = 0.0f;
				}
			}

			var xAngle = transform.localEulerAngles.x - xAxisRotation * rotationSensitivity.x;
			var yAngle = transform.localEulerAngles.y - yAxisRotation * rotationSensitivity.y;

			// This is a solution to deal with negative angle in transform.localEulerAngle
			if(xAngle > 180)
			{
				xAngle -= 360.0f;
			}
			
			// Limits pitch to 85 degrees either side of level: for example 349.5 becomes -10.5
			// above and passes unchanged, while a pitch that would reach -90 stops at -85.
			xAngle = Mathf.Clamp(xAngle, -85f, 85f);

			// Roll is forced to zero every frame, so any roll set elsewhere is discarded.
			transform.localEulerAngles = new Vector3(
				xAngle,
				yAngle,
				0.0f
				);

			if (Input.GetKey(increaseFOVKey))
			{
				targetCamera.fieldOfView += fOVSensitivity;
			}

			if (Input.GetKey(decreaseFOVKey))
			{
				targetCamera.fieldOfView -= fOVSensitivity;
			}
		}
	}
}
