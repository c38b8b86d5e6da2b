/*
 * Carries raw downloaded text to an event handler, which can store its parsed result in
 * UpdateInfo.
 */
using System;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    public class ParseUpdateInfoEventArgs : EventArgs
    {
        public string RemoteData { get; }
        public UpdateInfoEventArgs UpdateInfo { get; set; }

        public ParseUpdateInfoEventArgs(string remoteData)
        {
            RemoteData = remoteData;
        }
    }
}
