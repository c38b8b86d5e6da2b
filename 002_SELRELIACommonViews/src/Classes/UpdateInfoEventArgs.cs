using System;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    /// <summary>
    /// The update that ParseUpdateInfoEventArgs hands on; no caller reads any of its members yet.
    /// </summary>
    public class UpdateInfoEventArgs : EventArgs
    {
    }
}
