using System;
using UnityEngine;

public class TimeUtils
{
    public static string ConvertTime(float tm)
    {
        TimeSpan t = TimeSpan.FromSeconds((double)tm);
        string formatted = t.ToString(@"mm\:ss\:ff");

        return formatted;
    }
}
