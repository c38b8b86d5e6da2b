// Stand-in for AForge.Video.DirectShow.FilterInfoCollection: the capture devices of a kind; this stand-in finds none.
namespace AForge.Video.DirectShow;

using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The devices of one category on this machine. The stand-in has no device access, so the list is
/// always empty.
/// </summary>
public class FilterInfoCollection : IEnumerable<FilterInfo>
{
    private readonly List<FilterInfo> _devices = new List<FilterInfo>();

    public FilterInfoCollection(Guid category)
    {
    }

    public int Count => _devices.Count;

    public FilterInfo this[int index] => _devices[index];

    public IEnumerator<FilterInfo> GetEnumerator() => _devices.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
