// Stand-in for the Windows Runtime's Windows.ApplicationModel (the package's version),
// Windows.ApplicationModel.Core (the application: exit, main view) and
// Windows.ApplicationModel.Resources (the app's strings), the members the app calls, with the
// real names and shapes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Windows.UI.Core;

namespace Windows.ApplicationModel
{
    public struct PackageVersion
    {
        public ushort Major;
        public ushort Minor;
        public ushort Build;
        public ushort Revision;
    }

    public sealed class PackageId
    {
        public PackageVersion Version { get; internal set; }
    }

    /// <summary>
    /// Stand-in: the package identity is read from Package.appxmanifest beside the app.
    /// </summary>
    public sealed class Package
    {
        private static readonly Lazy<Package> _current = new Lazy<Package>(() => new Package());

        public static Package Current => _current.Value;

        public PackageId Id { get; }

        private Package()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Package.appxmanifest"));
            var identity = manifest.Root.Elements().First(e => e.Name.LocalName == "Identity");
            var parts = identity.Attribute("Version").Value.Split('.').Select(ushort.Parse).ToArray();
            Id = new PackageId
            {
                Version = new PackageVersion { Major = parts[0], Minor = parts[1], Build = parts[2], Revision = parts[3] }
            };
        }
    }
}

namespace Windows.ApplicationModel.Core
{
    public sealed class CoreApplicationView
    {
        public CoreDispatcher Dispatcher { get; } = new CoreDispatcher();
    }

    /// <summary>
    /// Stand-in: Exit raises Exiting; the host decides what ending means.
    /// </summary>
    public static class CoreApplication
    {
        public static event EventHandler<object> Exiting;

        public static CoreApplicationView MainView { get; } = new CoreApplicationView();

        public static void Exit()
        {
            Exiting?.Invoke(null, null);
        }
    }
}

namespace Windows.ApplicationModel.Resources
{
    /// <summary>
    /// Stand-in: the strings of Strings/en-US/Resources.resw beside the app; a missing key gives
    /// an empty string.
    /// </summary>
    public sealed class ResourceLoader
    {
        private readonly Dictionary<string, string> _strings;

        private ResourceLoader()
        {
            var resw = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Strings", "en-US", "Resources.resw"));
            _strings = resw.Root.Elements("data").ToDictionary(d => (string)d.Attribute("name"), d => (string)d.Element("value"));
        }

        public static ResourceLoader GetForViewIndependentUse()
        {
            return new ResourceLoader();
        }

        public string GetString(string resource)
        {
            return _strings.TryGetValue(resource, out var value) ? value : string.Empty;
        }
    }
}
