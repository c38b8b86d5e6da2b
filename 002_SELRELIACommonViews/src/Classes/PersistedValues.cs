/*
 * A data contract that holds the skipped version and an optional remind-later time;
 * JsonFilePersistenceProvider writes it to JSON and reads it back.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    [DataContract]
    public class PersistedValues
    {
        [DataMember]
        public Version SkippedVersion { get; set; }
        [DataMember]
        public DateTime? RemindLaterAt { get; set; }
    }
}
