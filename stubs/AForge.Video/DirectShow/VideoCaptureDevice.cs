// Stand-in for AForge.Video.DirectShow.VideoCaptureDevice: a camera that can be started and stopped but, with no device behind it, delivers no frames.
namespace AForge.Video.DirectShow;

/// <summary>
/// A video capture device opened by its moniker string. Frames would arrive through
/// <see cref="NewFrame"/>; the stand-in has no camera, so none do.
/// </summary>
public class VideoCaptureDevice
{
    public VideoCaptureDevice()
    {
    }

    public VideoCaptureDevice(string deviceMoniker)
    {
    }

    /// <summary>
    /// Raised for each frame captured; with no camera it is never raised, so handlers are not
    /// kept.
    /// </summary>
    public event NewFrameEventHandler NewFrame
    {
        add { }
        remove { }
    }

    /// <summary>
    /// Whether capture has been started and not stopped.
    /// </summary>
    public bool IsRunning { get; private set; }

    public void Start()
    {
        IsRunning = true;
    }

    public void SignalToStop()
    {
        IsRunning = false;
    }

    public void WaitForStop()
    {
    }

    public void Stop()
    {
        IsRunning = false;
    }
}
