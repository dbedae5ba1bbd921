/*
 * Holds a maximum and a current power value as public fields, with no logic.
 */
using UnityEngine;

public class PowerManager : MonoBehaviour {
	public float maxPower;
	public float currentPower;
}
