// Stand-ins for device and service plugins the scripts import (NativeGallery, NativeCamera, Unity Analytics,
// SimpleFileBrowser, UnityEngine.Video, UnityEngine.Networking): plain, not the packages. The album is
// the folder Gallery of the run folder; the camera sees nothing (its picture is blank). As on a device, the
// picker's callback comes after the call has returned, on the main thread (here: at the next frame).
using System;
using System.IO;
using System.Linq;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    /// <summary>The callback gets the path of the album's first picture by name, null when it holds none (nothing chosen).</summary>
    public static Permission GetImageFromGallery(Action<string> callback, string title = "", string mime = "image/*")
    {
        string album = Path.Combine(Directory.GetCurrentDirectory(), "Gallery");
        string[] pictures = { ".png", ".jpg", ".jpeg" };
        string chosen = !Directory.Exists(album) ? null : Directory.GetFiles(album)
            .Where(f => pictures.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        NativeCallback.Later(() => callback?.Invoke(chosen));
        return Permission.Granted;
    }
}

public static class NativeCamera
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    /// <summary>The callback gets the path of the blank picture the camera takes here, written in the player's folder.</summary>
    public static Permission TakePicture(Action<string> callback, int maxSize = -1)
    {
        string path = Path.Combine(UnityEngine.Application.persistentDataPath, "Camera.png");
        File.WriteAllBytes(path, new UnityEngine.Texture2D(480, 640).EncodeToPNG());
        NativeCallback.Later(() => callback?.Invoke(path));
        return Permission.Granted;
    }
}

// Calls the plugins' callback at the next frame's Update, then goes.
sealed class NativeCallback : UnityEngine.MonoBehaviour
{
    Action done;

    public static void Later(Action done) => new UnityEngine.GameObject("NativeCallback").AddComponent<NativeCallback>().done = done;

    void Update()
    {
        Destroy(gameObject);
        done();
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
