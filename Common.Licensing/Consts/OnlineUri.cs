namespace Common.Licensing.Consts
{
    /// <summary>
    /// The licence host's addresses.
    /// </summary>
    public static class OnlineUri
    {
        /// <summary>
        /// {0}: the hardware id.
        /// </summary>
        public const string Login = "https://api.example/license/login?id={0}";

        /// <summary>
        /// {0}: the request token, {1}: the hardware id.
        /// </summary>
        public const string LicenseCheck = "https://api.example/license/check?token={0}&id={1}";
    }
}
