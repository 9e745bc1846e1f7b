// Stand-ins for the Android API types that the launcher and the store links name: intents, URIs,
// the bundle, the manifest enums and the device's build description (read from this machine).
// The namespaces that Activity1 only names in its usings are declared empty.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        string mText;

        Uri(string text)
        {
            mText = text;
        }

        public static Uri Parse(string uriString)
        {
            return new Uri(uriString);
        }

        public override string ToString()
        {
            return mText;
        }
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    public enum ScreenOrientation { Unspecified, Landscape, Portrait }

    [Flags]
    public enum ConfigChanges { Keyboard = 0x10, KeyboardHidden = 0x20, Orientation = 0x80 }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    public static class Build
    {
        public static readonly string Model = ReadDmi("product_name", Environment.MachineName);
        public static readonly string Manufacturer = ReadDmi("sys_vendor", "unknown");
        public static readonly string Fingerprint = RuntimeInformation.OSDescription + "/" + Environment.MachineName;

        static string ReadDmi(string name, string fallback)
        {
            string path = "/sys/class/dmi/id/" + name;
            return File.Exists(path) ? File.ReadAllText(path).Trim() : fallback;
        }
    }
}

namespace Android.Content.Res { }
namespace Android.Graphics { }
namespace Android.Runtime { }
namespace Android.Util { }
namespace Android.Views { }
namespace Android.Widget { }
