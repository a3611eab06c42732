using System;
using System.Net;
using System.Text.RegularExpressions;

namespace DorriVo.Common
{
    /// <summary>
    /// Input checks shared by the forms.
    /// </summary>
    public static class CustomValidation
    {
        public static bool IsEmpty(string text) => string.IsNullOrWhiteSpace(text);

        public static bool IsValidEmailFormat(string text) =>
            !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"^[^@\s]+@[^@\s]+\.[A-Za-z]{2,}$");

        /// <summary>
        /// Ten digits, optionally after a "+91" or "0" prefix.
        /// </summary>
        public static bool IsValidMobileFormat(string text) =>
            !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"^(\+91|0)?[0-9]{10}$");

        /// <summary>
        /// True when the text has whitespace inside it (not only at the ends).
        /// </summary>
        public static bool IsValidwhitespaceFormat(string text) => !string.IsNullOrEmpty(text) && Regex.IsMatch(text.Trim(), @"\s");

        /// <summary>
        /// Search starts from two characters that are not all blank.
        /// </summary>
        public static bool IsValidSearchText(string text) => !string.IsNullOrWhiteSpace(text) && text.Trim().Length >= 2;

        public static bool IsValidIP(string text) =>
            !string.IsNullOrEmpty(text) && text.Split('.').Length == 4 && IPAddress.TryParse(text, out _);

        public static bool IsTextContainHtmlTag(string text) => !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"<\s*/?\s*[A-Za-z][^>]*>");

        /// <summary>
        /// True for characters the server refuses in names and titles.
        /// </summary>
        public static bool CheckApiRestrctedChars(string text) => !string.IsNullOrEmpty(text) && Regex.IsMatch(text, @"[<>]");

        /// <summary>
        /// Drops emoji and other characters outside the Basic Multilingual Plane and the symbol
        /// blocks.
        /// </summary>
        public static string RemoveEmoj(string text) =>
            string.IsNullOrEmpty(text) ? text : Regex.Replace(text, @"\p{Cs}|[\u2600-\u27BF]|[\uFE0F\u200D]", string.Empty);

        /// <summary>
        /// A meeting starts at least one minute from now (the error it raises is
        /// Schedule1MinuteFromNow).
        /// </summary>
        public static bool IsStartDateValid(DateTime startDate) => startDate >= DateTime.Now.AddMinutes(1);

        /// <summary>
        /// A meeting lasts at most 24 hours.
        /// </summary>
        public static bool IsMaxDateValid(DateTime startDate, DateTime endDate) => endDate - startDate <= TimeSpan.FromHours(24);

        public static bool IsMinDateValid(DateTime startDate, DateTime endDate) => endDate > startDate;
    }
}
