/*
 * Shows a countdown for a special shop package that expires a set number of hours after install,
 * then removes the package. SetupSpecialPackage parents the package and starts a once-per-second
 * label update. Disabling the object stops the updates until setup runs again.
 */
using UnityEngine;

using System;

public class SpecialPackageSlot : MonoBehaviour {
    public UILabel timeLeft;
    DateTime offTime;          //record when the package is off.
    ShopPackage specialPackage;

    void OnDisable()    //If disabled, like in other menu, the counting down for this special package is stopped.
    {
        CancelInvoke();
    }

    public void SetupSpecialPackage(ShopPackage package, Definition packageDef)
    {
        specialPackage = package;
        package.transform.parent = transform;
        package.transform.localPosition = Vector3.zero;
        package.transform.localScale = Vector3.one;
        package.SetupPackage(packageDef.Key);
        
        // retentionPeriod is read as whole hours, and InstallTime is read as a tick count.
        int period = int.Parse(packageDef.GetAttributeValue("retentionPeriod"));
        
        DateTime installTime = new DateTime(long.Parse(Manager.InstallTime));
        offTime = installTime.AddHours(period);
        InvokeRepeating("UpdateLable", 0, 1);
    }

    void UpdateLable()
    {
        TimeSpan countingDown = offTime.Subtract(DateTime.Now.ToUniversalTime());

        if (countingDown.TotalHours > 24)
        {
            timeLeft.text = string.Empty + (int)countingDown.TotalDays+ " Days";
        }
        else
        {
            // Fields are not padded, so 5 hours 3 minutes 7 seconds shows as 5:3:7. Above 24 hours
            // the days branch is used instead, so 30 hours left shows as 1 Days.
            timeLeft.text = string.Empty + (int)countingDown.TotalHours + ":" + countingDown.Minutes + ":" + countingDown.Seconds;
        }
        
        if (countingDown.TotalSeconds <= 0)
        {
            Radical.DeactivateChildren(this);
            Destroy(specialPackage.gameObject);
            CancelInvoke();
        }
    }
}
