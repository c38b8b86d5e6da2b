/*
 * Contract for storing and reading a skipped version and an optional remind-later time.
 */
using System;

namespace SELRELIA.CommonViews.Classes
{
    public interface IPersistenceProvider
    {
        Version GetSkippedVersion();
        DateTime? GetRemindLater();

        void SetSkippedVersion(Version version);
        void SetRemindLater(DateTime? remindLaterAt);
    }
}
