using UnityEngine;

/// <summary>
/// Component of the Manager object; Manager only fetches it.
/// </summary>
public class AchievementManager : MonoBehaviour
{
}
