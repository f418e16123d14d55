/*
 * Input checks for activation: which characters a code may hold, and the shape of an e-mail.
 */
using System.Linq;
using Common.Infrastructure.Tools;

namespace Common.Licensing.Helpers
{
    public static class ValidationHelper
    {
        /// <summary>
        /// A code is letters, digits and dashes.
        /// </summary>
        public static bool IsValidActivationCode(string code)
        {
            // char.IsLetterOrDigit accepts any Unicode letter or digit, so "AB-12" passes while
            // "AB 12" and an empty string fail.
            return !string.IsNullOrEmpty(code) && code.All(c => char.IsLetterOrDigit(c) || c == '-');
        }

        public static bool IsValidEmail(string email)
        {
            return WebTool.IsEmailValid(email);
        }
    }
}
