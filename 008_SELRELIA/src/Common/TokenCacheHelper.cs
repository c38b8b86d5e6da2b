using Microsoft.Identity.Client;
using System;
using System.IO;
using System.Security.Cryptography;

namespace SELRELIA.Common
{
    /// <summary>
    /// Keeps the sign-in's user token cache in a file under the user's local application data,
    /// encrypted for the current Windows user, so a signed-in account is still there on the next
    /// start.
    /// </summary>
    public static class TokenCacheHelper
    {
        private static readonly string CacheFilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SELRELIA", "msalcache.bin3");

        private static readonly object FileLock = new object();

        /// <summary>
        /// Reads the cache from the file before MSAL uses it and writes it back after MSAL changed it.
        /// </summary>
        public static void Bind(ITokenCache tokenCache)
        {
            tokenCache.SetBeforeAccess(BeforeAccessNotification);
            tokenCache.SetAfterAccess(AfterAccessNotification);
        }

        private static void BeforeAccessNotification(TokenCacheNotificationArgs args)
        {
            lock (FileLock)
            {
                byte[] data = null;
                if (File.Exists(CacheFilePath))
                {
                    try
                    {
                        data = ProtectedData.Unprotect(File.ReadAllBytes(CacheFilePath), null, DataProtectionScope.CurrentUser);
                    }
                    catch (CryptographicException)
                    {
                        // A cache written by another user or machine cannot be read: start empty.
                        data = null;
                    }
                }
                args.TokenCache.DeserializeMsalV3(data);
            }
        }

        private static void AfterAccessNotification(TokenCacheNotificationArgs args)
        {
            if (!args.HasStateChanged)
            {
                return;
            }
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(CacheFilePath));
                File.WriteAllBytes(CacheFilePath,
                    ProtectedData.Protect(args.TokenCache.SerializeMsalV3(), null, DataProtectionScope.CurrentUser));
            }
        }
    }
}
