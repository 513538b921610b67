/*
 * Formats seconds as minutes:seconds:hundredths, so 75.5 becomes "01:15:50"; hours are dropped.
 */
using System;
using UnityEngine;

public class TimeUtils
{
    public static string ConvertTime(float tm)
    {
        TimeSpan t = TimeSpan.FromMilliseconds(Math.Round(tm * 1000.0));
        string formatted = t.ToString(@"mm\:ss\:ff");

        return formatted;
    }
}
