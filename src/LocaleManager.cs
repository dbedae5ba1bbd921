using UnityEngine;

public class LocaleManager
{
    public static string DeviceLocale()
    {
        AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale");
        AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault");
           string localecode =  obj_Locale.Call<string>("getLanguage");
           return localecode;
    }
}
