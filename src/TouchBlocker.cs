/*
 * Destroys its own GameObject on its first Update after it is enabled.
 */
using UnityEngine;

public class TouchBlocker : MonoBehaviour 
{
	void Update () 
	{
	    Destroy(gameObject);
	}
}
