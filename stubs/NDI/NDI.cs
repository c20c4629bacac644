// Stand-in for NewTek's NDI SDK and its .NET wrapper (NDIlib, NDI.Finder, NDI.Router, NDI.Source),
// which NuGet here does not serve. No video crosses the network: a Finder finds no source by
// itself, and a Router keeps the source it routes.
using System;
using System.Collections.ObjectModel;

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
    /// Lists the sources found; none is found here, as no NDI network is searched.
    /// </summary>
    public class Finder : IDisposable
    {
        public Finder(bool showLocalSources = false, string[] groups = null, string[] extraIps = null)
        {
            Sources = new ObservableCollection<Source>();
        }

        public ObservableCollection<Source> Sources { get; private set; }

        public void Dispose()
        {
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
