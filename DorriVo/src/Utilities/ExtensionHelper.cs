using System;

namespace NORVITRO.Utilities
{
    public static class ExtensionHelper
    {
        /// <summary>
        /// Whether value occurs in text under the given comparison; a null text or value never
        /// matches.
        /// </summary>
        public static bool CaseInsensitiveContains(string text, string value, StringComparison stringComparison = StringComparison.CurrentCultureIgnoreCase)
        {
            return text != null && value != null && text.IndexOf(value, stringComparison) >= 0;
        }
    }
}
