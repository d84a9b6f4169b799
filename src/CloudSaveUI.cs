/*
 * Shows a local save and a cloud save side by side, each as a date, time and device name taken
 * from its last app time. It raises OnSaveSelected with whichever save the player picks. The
 * setters store the save before filling labels, so a null save can still be selected and is passed
 * on as null, while its labels keep their previous text. Both selections play a click sound first.
 */
using UnityEngine;
using System;

public class CloudSaveUI : MonoBehaviour {
    public delegate void SaveSelectedHandler(object sender, PrivateSaveData data);
    public event SaveSelectedHandler OnSaveSelected;

    private PrivateSaveData localSave;
    private PrivateSaveData cloudSave;

    public UILabel localDate;
    public UILabel localTime;
    public UILabel localDevice;

    public UILabel cloudDate;
    public UILabel cloudTime;
    public UILabel cloudDevice;

    public void SetLocalSave(PrivateSaveData local)
    {
        localSave = local;
        if (local != null) {
            localDate.text = UnixTimeToFriendlyDate(local.GetLocalData().GetLastAppTime());
            localTime.text = UnixTimeToFriendlyTime(local.GetLocalData().GetLastAppTime());
            localDevice.text = local.GetLocalData().GetDeviceFriendlyName();
        }
    }

    public void SetCloudSave(PrivateSaveData cloud)
    {
        cloudSave = cloud;
        if (cloud != null) {
            cloudDate.text = UnixTimeToFriendlyDate(cloud.GetLocalData().GetLastAppTime());
            cloudTime.text = UnixTimeToFriendlyTime(cloud.GetLocalData().GetLastAppTime());
            cloudDevice.text = cloud.GetLocalData().GetDeviceFriendlyName();
        }
    }

    public void SelectLocal()
    {
        TitleClickSFX.Instance.ClickOn();
        if (OnSaveSelected != null) {
            OnSaveSelected(this, localSave);
        }
    }

    public void SelectCloud()
    {
        TitleClickSFX.Instance.ClickOn();
        if (OnSaveSelected != null) {
            OnSaveSelected(this, cloudSave);
        }
    }
    
    private string UnixTimeToFriendlyDate(long seconds) {
        // Zero means no recorded time, so a placeholder is shown instead of the epoch itself.
        if (seconds == 0) {
            return "---";
        }

        // The seconds are added to Utl.epoch and marked as UTC before being converted to
        // device-local time. For example, 86400 shows the day after the epoch, in the short date
        // format.
        DateTime date = Utl.epoch.AddSeconds(seconds);
        date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
        date = date.ToLocalTime();
        return date.ToShortDateString();
    }

    /// <summary>
    /// Uses the same conversion as the date helper but formats the result as a short time.
    /// </summary>
    private string UnixTimeToFriendlyTime(long seconds) {
        if (seconds == 0) {
            return "---";
        }

        DateTime date = Utl.epoch.AddSeconds(seconds);
        date = DateTime.SpecifyKind(date, DateTimeKind.Utc);
        date = date.ToLocalTime();
        return date.ToShortTimeString();
    }
}
