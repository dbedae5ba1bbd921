using UnityEngine;

/// <summary>
/// Scene references that the tutorial's PlayMaker actions reach through their owner.
/// </summary>
public class TutorialObjectCollector : MonoBehaviour
{
	public MPGenerator mpGenerator;
	public MPButton mpButton;
}
