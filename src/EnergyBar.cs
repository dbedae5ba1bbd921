/*
 * Shows the player's PvP points as a bar filled against a cap of 90 and, whenever the points are
 * not exactly 90, a minutes:seconds countdown taken from GetNextPvpRemainTime.
 */
using UnityEngine;

public class EnergyBar : MonoBehaviour {
  [SerializeField]
  private UIFilledSprite energySprite;
  [SerializeField]
  private UILabel timeText;
  // Use this for initialization
  public void Start () {
    timeText.text = " ";
  }
  
  // Update is called once per frame
  public void Update () {
    if (Manager.UserProfileManager.PvpPoint != 90)
    {
      timeText.text = FormatTime(Manager.NetworkEventManager.GetNextPvpRemainTime());
    }
    else
    {
      timeText.text = " ";
    }

    this.energySprite.fillAmount = Manager.UserProfileManager.PvpPoint / 90f;
  }
  
  private string FormatTime(int second)
  {
    int minute = second / 60;
    int remain = second % 60;
    // Minutes get no padding and seconds get two digits, so 125 seconds gives 2 and 5, shown as
    // 2:05.
    return minute.ToString("0") + ":" + remain.ToString("00");
  }
}
