// Stand-in for DirectShowLib's filter graph and crossbar members that OspreySVideo calls
// (FilterGraph, CaptureGraphBuilder2, IAMCrossbar, DsError, PinCategory, MediaType,
// PhysicalConnectorType), which NuGet here does not serve. DirectShow is Windows only: the graph
// takes any filter, and a crossbar is found only on a filter that is one itself.
using System;
using System.Runtime.InteropServices;

namespace DirectShowLib
{
    public static class PinCategory
    {
        public static readonly Guid Capture = new Guid("fb6c4281-0353-11d1-905f-0000c0cc16ba");
    }

    public static class MediaType
    {
        public static readonly Guid Video = new Guid("73646976-0000-0010-8000-00aa00389b71");
    }

    public enum PhysicalConnectorType
    {
        Video_Composite = 2,
        Video_SVideo = 3,
        Video_VideoDecoder = 12
    }

    public static class DsError
    {
        public static void ThrowExceptionForHR(int hr)
        {
            if (hr < 0) Marshal.ThrowExceptionForHR(hr);
        }
    }

    public interface IBaseFilter { }

    public interface IMediaControl { }

    public interface IMediaEventEx { }

    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter filter, string name);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder graph);
        int FindInterface(Guid category, Guid type, IBaseFilter filter, Guid riid, out object found);
    }

    public interface IAMCrossbar
    {
        int get_PinCounts(out int outputPinCount, out int inputPinCount);
        int get_CrossbarPinInfo(bool isInputPin, int pinIndex, out int pinIndexRelated, out PhysicalConnectorType physicalType);
        int get_IsRoutedTo(int outputPinIndex, out int inputPinIndex);
        int Route(int outputPinIndex, int inputPinIndex);
    }

    public class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx
    {
        /// <summary>
        /// Inserts nothing: only a null filter is refused, with E_POINTER, while DirectShow's
        /// filter graph really adds the filter.
        /// </summary>
        public int AddFilter(IBaseFilter filter, string name)
        {
            return filter == null ? E_POINTER : 0;
        }

        internal const int E_POINTER = unchecked((int)0x80004003);
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        public int SetFiltergraph(IGraphBuilder graph)
        {
            return graph == null ? FilterGraph.E_POINTER : 0;
        }

        /// <summary>
        /// Ignores category and type and checks only the filter's own .NET interfaces by GUID;
        /// DirectShow's FindInterface also searches the filters connected upstream and downstream.
        /// </summary>
        public int FindInterface(Guid category, Guid type, IBaseFilter filter, Guid riid, out object found)
        {
            found = null;
            if (filter == null) return FilterGraph.E_POINTER;
            foreach (Type t in filter.GetType().GetInterfaces())
            {
                if (t.GUID == riid) found = filter;
            }
            return found == null ? unchecked((int)0x80004002) : 0;
        }
    }
}
