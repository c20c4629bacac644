// Stand-in for NewTek's NDI SDK and its .NET wrapper (NDIlib, NDI.Finder, NDI.Router, NDI.Source,
// NDI.Sender), which NuGet here does not serve. No video crosses the network: a Sender announces
// its source in this process only, every Finder lists the announced sources, and a Router keeps
// the source it routes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;

namespace NewTek
{
    public static class NDIlib
    {
        public static bool initialize()
        {
            return true;
        }

        public static bool is_supported_CPU()
        {
            return true;
        }
    }
}

namespace NewTek.NDI
{
    public class Source
    {
        public Source(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Announces a source named "MACHINE (name)" until it is disposed.
    /// </summary>
    public class Sender : IDisposable
    {
        internal static readonly List<string> Announced = new List<string>();
        readonly string fullName;

        public Sender(string sourceName)
        {
            fullName = Dns.GetHostName().ToUpperInvariant() + " (" + sourceName + ")";
            lock (Announced) Announced.Add(fullName);
            Finder.Changed();
        }

        public void Dispose()
        {
            lock (Announced) Announced.Remove(fullName);
            Finder.Changed();
        }
    }

    public class Finder : IDisposable
    {
        static readonly List<Finder> finders = new List<Finder>();
        readonly bool showLocalSources;

        public Finder(bool showLocalSources = false, string[] groups = null, string[] extraIps = null)
        {
            this.showLocalSources = showLocalSources;
            Sources = new ObservableCollection<Source>();
            lock (finders) finders.Add(this);
            Update();
        }

        public ObservableCollection<Source> Sources { get; private set; }

        internal static void Changed()
        {
            Finder[] all;
            lock (finders) all = finders.ToArray();
            foreach (Finder f in all) f.Update();
        }

        // Every announced source is on this machine, so only a finder that shows local sources
        // lists them.
        void Update()
        {
            List<string> names;
            lock (Sender.Announced) names = showLocalSources ? new List<string>(Sender.Announced) : new List<string>();
            for (int i = Sources.Count - 1; i >= 0; i--)
                if (!names.Contains(Sources[i].Name)) Sources.RemoveAt(i);
            foreach (string name in names)
            {
                bool listed = false;
                foreach (Source s in Sources) listed |= s.Name == name;
                if (!listed) Sources.Add(new Source(name));
            }
        }

        public void Dispose()
        {
            lock (finders) finders.Remove(this);
        }
    }

    public class Router : IDisposable
    {
        public Router(string sourceName, string[] groups = null)
        {
        }

        public Source SelectedSource { get; set; }

        public void Dispose()
        {
            SelectedSource = null;
        }
    }
}
