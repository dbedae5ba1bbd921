/*
 * Reads the Android device's default language code by calling java.util.Locale through Unity's JNI
 * wrappers, disposing both Java references.
 */
using UnityEngine;

public class LocaleManager
{
    public static string DeviceLocale()
    {
        using (AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
        using (AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
        {
           return obj_Locale.Call<string>("getLanguage");
        }
    }
}
