// Stand-in of the MobileKit plugin's native camera/gallery picker, a phone device: it hands back the image file that a setting names.
using System;

public enum MobileKitAction { Camera, Gallery }
public enum MobileKitImageFormat { Cropped, Original }

public static class MobileKit
{
    // The picked image's path. Empty or unset: the user picks nothing.
    public static string ImagePath { get; set; }

    public static void OpenImagePicker(MobileKitAction action, MobileKitImageFormat format, Action<string> callback)
    {
        string path = ImagePath;
        if (!string.IsNullOrEmpty(path)) callback?.Invoke(path);
    }
}
