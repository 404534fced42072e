// Stand-ins for device and service plugins the scripts import (NativeGallery, NativeCamera, Unity Analytics,
// SimpleFileBrowser, UnityEngine.Video, UnityEngine.Networking): plain, not the packages. No picture is ever chosen.
using System;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    /// <summary>No gallery here: the callback gets a null path (nothing chosen).</summary>
    public static Permission GetImageFromGallery(Action<string> callback, string title = "", string mime = "image/*")
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }
}

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    /// <summary>No camera here: the callback gets a null path (no picture taken).</summary>
    public static Permission TakePicture(Action<string> callback, int maxSize = -1)
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName) { }
    }
}

// Imported by the scripts, no type of theirs used: the namespaces only have to exist.
namespace SimpleFileBrowser
{
    internal static class Placeholder { }
}

namespace UnityEngine.Video
{
    internal static class Placeholder { }
}

namespace UnityEngine.Networking
{
    internal static class Placeholder { }
}
