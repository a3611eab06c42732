/*
 * Defines two data shapes. DownloadFiles reports a download attempt as a success flag, file name,
 * URL and message. BrandDetails holds registration and welcome titles, banners and logos tied to a
 * meeting ID.
 */
using System;

namespace DorriVo.Entities
{
    /// <summary>
    /// DownloadFiles
    /// </summary>
    public class DownloadFiles
    {
        public bool success { get; set; }
        public string fileName { get; set; }
        public string downloadUrl { get; set; }
        public string message { get; set; }
    }

    /// <summary>
    /// Brand profile details
    /// </summary>
    public class BrandDetails
    {
        public string _id { get; set; }
        public string registrationTitle { get; set; }
        public string welcomeText { get; set; }
        public string meetingId { get; set; }
        /// <summary>
        /// cOn and mOn are non-nullable DateTime, so when unset they hold DateTime.MinValue.
        /// </summary>
        public DateTime cOn { get; set; }
        public DateTime mOn { get; set; }
        /// <summary>
        /// Stored as a plain int; nothing here reads or changes it.
        /// </summary>
        public int __v { get; set; }
        public string registrationBanner { get; set; }
        public string registrationLogo { get; set; }
        public string welcomeBanner { get; set; }
        public string welcomeLogo { get; set; }
    }
}
