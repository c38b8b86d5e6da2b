// Stand-in for AForge.Video.NewFrameEventArgs: one frame a video source delivers.
namespace AForge.Video;

using System;
using System.Drawing;

/// <summary>
/// Handles a frame from a video source.
/// </summary>
public delegate void NewFrameEventHandler(object sender, NewFrameEventArgs eventArgs);

public class NewFrameEventArgs : EventArgs
{
    public NewFrameEventArgs(Bitmap frame)
    {
        Frame = frame;
    }

    /// <summary>
    /// The frame; the source may reuse it after the handler returns.
    /// </summary>
    public Bitmap Frame { get; }
}
