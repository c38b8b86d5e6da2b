/*
 * Keeps a small settings object in memory and mirrors it to a JSON file. The constructor loads the
 * file once. Each setter changes the in-memory object and then rewrites the whole file, while the
 * getters read only memory, so changes made to the file after construction are not seen.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

// ReSharper disable once CheckNamespace
namespace SELRELIA.CommonViews.Classes
{
    /// <summary>
    /// Stores the "remind later" and "skip version" settings in a json file
    /// </summary>
    public class JsonFilePersistenceProvider : IPersistenceProvider
    {
        private string FileName { get; set; }
        /// <summary>
        /// This is never null after construction, because ReadFile falls back to an empty instance.
        /// </summary>
        private PersistedValues PersistedValues { get; set; }

        /// <summary>
        /// Stores the "remind later" and "skip version" settings in a provided JSON file path
        /// </summary>
        public JsonFilePersistenceProvider(string jsonPath)
        {
            FileName = jsonPath;
            ReadFile();
        }

        private void Save()
        {

            var jsonString = string.Empty;
            using (var ms = new MemoryStream())
            {
                // The object is serialized into a memory stream, and the stream is rewound before
                // reading. Without the Seek, ReadToEnd would start at the end and return an empty
                // string.
                new DataContractJsonSerializer(PersistedValues.GetType()).WriteObject(ms, PersistedValues);
                using var sr = new StreamReader(ms);
                ms.Seek(0, SeekOrigin.Begin);
                jsonString = sr.ReadToEnd();
            }
            // The whole file is overwritten. A missing directory or a locked file throws to the
            // caller of the setter.
            File.WriteAllText(FileName, jsonString);
        }

        private void ReadFile()
        {
            PersistedValues persistedValues = null;
            // A missing file, or one holding JSON null, leaves the defaults. A file that exists
            // but does not deserialize as PersistedValues throws from the constructor.
            if (File.Exists(FileName))
            {
                using var ms = new MemoryStream(Encoding.UTF8.GetBytes(File.ReadAllText(FileName)));
                persistedValues =
                    (PersistedValues)new DataContractJsonSerializer(typeof(PersistedValues)).ReadObject(ms);
            }

            PersistedValues = persistedValues ?? new PersistedValues();
        }

        public Version GetSkippedVersion()
        {
            return PersistedValues.SkippedVersion;
        }

        public DateTime? GetRemindLater()
        {
            return PersistedValues.RemindLaterAt;
        }

        public void SetSkippedVersion(Version version)
        {
            PersistedValues.SkippedVersion = version;
            Save();
        }

        public void SetRemindLater(DateTime? remindLaterAt)
        {
            PersistedValues.RemindLaterAt = remindLaterAt;
            Save();
        }
    }
}
