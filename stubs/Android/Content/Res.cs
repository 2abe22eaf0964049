// Stand-in for Android's android.content.res (Resources, Configuration, AssetManager) and android.content.pm enums (Android platform, not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Util;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Portrait = 1,
        Landscape = 2,
    }

    public class Configuration : Java.Lang.Object
    {
        public Orientation Orientation => StandInDevice.ScreenWidth > StandInDevice.ScreenHeight ? Orientation.Landscape : Orientation.Portrait;
    }

    public class AssetManager : Java.Lang.Object
    {
        public Stream Open(string fileName) => File.OpenRead(Path.Combine(StandInDevice.AppFolder, "Assets", fileName));
    }

    public class Resources : Java.Lang.Object
    {
        static Dictionary<int, (string type, string name)> names;
        static Assembly namesOf;

        public DisplayMetrics DisplayMetrics => new DisplayMetrics();

        public Configuration Configuration { get; } = new Configuration();

        // The app's Resource class: its nested classes are the types, their int constants the ids.
        static Dictionary<int, (string type, string name)> Names
        {
            get
            {
                if (namesOf == StandInDevice.AppAssembly)
                    return names;
                var app = StandInDevice.AppAssembly;
                var attr = app.GetCustomAttribute<Runtime.ResourceDesignerAttribute>();
                var resource = attr != null ? app.GetType(attr.FullName) : app.GetTypes().First(t => t.Name == "Resource");
                names = new Dictionary<int, (string, string)>();
                foreach (var nested in resource.GetNestedTypes())
                {
                    var type = TypeName(nested.Name);
                    foreach (var f in nested.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
                        names[(int)f.GetValue(null)] = (type, f.Name);
                }
                namesOf = app;
                return names;
            }
        }

        static string TypeName(string nestedClass)
        {
            switch (nestedClass)
            {
                case "Dimension": return "dimen";
                case "Attribute": return "attr";
                case "Boolean": return "bool";
                case "Animation": return "anim";
                default: return nestedClass.ToLowerInvariant();
            }
        }

        internal static int GetIdentifier(string name, string type) =>
            Names.FirstOrDefault(e => e.Value.type == type && e.Value.name == name).Key;

        (string type, string name) Entry(int id) =>
            Names.TryGetValue(id, out var e) ? e : throw new NotFoundException("Resource ID #0x" + id.ToString("x"));

        public string GetResourceEntryName(int id) => Entry(id).name;

        internal string GetFilePath(int id)
        {
            var (type, name) = Entry(id);
            var root = Path.Combine(StandInDevice.AppFolder, "Resources");
            return Directory.GetDirectories(root)
                .Where(d => Path.GetFileName(d) == type || Path.GetFileName(d).StartsWith(type + "-"))
                .SelectMany(d => Directory.GetFiles(d, name + ".*"))
                .FirstOrDefault() ?? throw new NotFoundException("File for resource " + type + "/" + name);
        }

        // Reads <dimen name="...">NNdp</dimen> from values/dimens.xml; dp and sp scale by the density.
        public int GetDimensionPixelSize(int id)
        {
            var (_, name) = Entry(id);
            // Only values/dimens.xml is read, so qualified folders such as values-land never
            // apply; Android picks the best match for the current configuration.
            var text = XDocument.Load(Path.Combine(StandInDevice.AppFolder, "Resources", "values", "dimens.xml")).Root
                .Elements("dimen").First(e => (string)e.Attribute("name") == name).Value.Trim();
            var unit = new string(text.Where(char.IsLetter).ToArray());
            var value = float.Parse(text.Substring(0, text.Length - unit.Length), System.Globalization.CultureInfo.InvariantCulture);
            // Every unit except px is multiplied by the density, whereas Android also scales sp by
            // the font scale and converts pt, in and mm using the screen's dpi.
            var px = unit == "px" ? value : value * StandInDevice.Density;
            return px > 0 && px < 1 ? 1 : (int)(px + 0.5f);
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1,
    }
}
