namespace SELRELIA.Library.Utils
{
    /// <summary>
    /// Describes the SSL and/or TLS options to use when securing a protocol.
    /// </summary>
    public enum SecureSocketOptions
    {
        /// <summary>
        /// No security.
        /// </summary>
        None,

        /// <summary>
        /// Allow the <see cref="System.Net.Security.SslStream"/> to automatically detect which encryption
        /// mechanism to use based on the other options specified.
        /// </summary>
        Auto,

        /// <summary>
        /// The implicit SSL or TLS encryption option. Usually this option means using a secure socket on a different port.
        /// </summary>
        SslOnConnect,

        /// <summary>
        /// The explicit StartTLS encryption option. Usually this option means begin encrypting by issuing
        /// a StartTLS command and upgrading to a secure connection on the same port.
        /// </summary>
        StartTls,

        /// <summary>
        /// Same as <see cref="SecureSocketOptions.StartTls"/>, except it fails if the
        /// connection is not currently encrypted and the remote host does not support the StartTLS command.
        /// </summary>
        StartTlsWhenAvailable
    }
}
