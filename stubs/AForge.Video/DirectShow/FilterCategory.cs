// Stand-in for AForge.Video.DirectShow.FilterCategory: the kinds of capture device one can ask for.
namespace AForge.Video.DirectShow;

using System;

public static class FilterCategory
{
    /// <summary>
    /// Video input devices (cameras); DirectShow's class id for them.
    /// </summary>
    public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
}
