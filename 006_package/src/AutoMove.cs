/*
 * Sways the object back and forth along its local x axis each frame.
 */
using UnityEngine;

public class AutoMove : MonoBehaviour 
{

	void Start () 
	{
		
	}
	

	void Update ()
	{
        // Sine of time times pi repeats every two seconds.
        float displacement = Mathf.Sin(Time.time * Mathf.PI ) * 0.03f;
        transform.Translate(displacement, 0, 0);
    }

	
}
