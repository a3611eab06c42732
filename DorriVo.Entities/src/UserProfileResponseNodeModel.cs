using DorriVo.Entities.ResponseModels;
using System;
using System.Collections.Generic;

namespace DorriVo.Entities
{
    /// <summary>
    /// User profile response node
    /// </summary>
    [Serializable]
    public class UserProfileResponseNodeModel
    {
        /// <summary>
        /// Initialised so discoverability counters are never null on a freshly built profile.
        /// </summary>
        public FeatureDiscoverability featureDiscoverability { get; set; } = new FeatureDiscoverability();
        /// <summary>
        /// Defaults to true, so a profile missing this field starts with video off.
        /// </summary>
        public bool videoOff { get; set; } = true;
        /// <summary>
        /// User's DorriVo ID
        /// </summary>
        public string _id { get; set; }
        /// <summary>
        /// User's first name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// User's full name
        /// </summary>
        public string FullName
        {
            // Joins first and last name with one space; an empty or null last name returns the
            // first name alone, e.g. "Ana" + "Ruiz" gives "Ana Ruiz".
            get
            {
                if (!string.IsNullOrEmpty(this.lname))
                {
                    return this.name + " " + this.lname;
                }
                else
                {
                    return this.name;
                }
            }
        }

        /// <summary>
        /// User's last name
        /// </summary>
        public string lname { get; set; }
        /// <summary>
        /// User's email
        /// </summary>
        public string email { get; set; }
        /// <summary>
        /// User's phone number
        /// </summary>
        public string phoneNo { get; set; }
        /// <summary>
        /// User's avatar
        /// </summary>
        public string avatar { get; set; }
        /// <summary>
        /// Tenant ID
        /// </summary>
        public string tenantId { get; set; }
        /// <summary>
        /// Room's PIN
        /// </summary>
        public string roomPIN { get; set; }
        /// <summary>
        /// Room's DorriVoID
        /// </summary>
        public string meetingId { get; set; }
        /// <summary>
        /// Room's meeting ID (Personal Meeting ID)
        /// </summary>
        public string dorrivoId { get; set; }
        /// <summary>
        /// Roles
        /// </summary>
        public List<Role> roles { get; set; }
        /// <summary>
        /// If user has to change the password after login
        /// </summary>
        public bool hasPasswordChangedAfterLogin { get; set; }
        /// <summary>
        /// OTT information
        /// </summary>
        public bool isOTT { get; set; }
        /// <summary>
        /// Shows if recording is enabled
        /// </summary>
        public bool recordingEnabled { get; set; }

        /// <summary>
        /// Whether this user may create webinars.
        /// </summary>
        public bool canCreateWebinar { get; set; }
        /// <summary>
        /// Source
        /// </summary>
        public string source { get; set; }
        /// <summary>
        /// Department
        /// </summary>
        public string department { get; set; }
        /// <summary>
        /// Job title
        /// </summary>
        public string jobTitle { get; set; }
        /// <summary>
        /// Location
        /// </summary>
        public string location { get; set; }
        /// <summary>
        /// Image meta
        /// </summary>
        public ImageMeta imageMeta { get; set; }
        /// <summary>
        /// Room's JC related details including jcId, jcKey, bpUserId
        /// </summary>
        public JcData jcData { get; set; }
        /// <summary>
        /// Whether file attachment is enabled for tenant
        /// </summary>
        public bool? isfileAttachmentEnabledForTenant { get; set; }
        /// <summary>
        /// Whether Data Protection feature is enabled for tenant
        /// </summary>
        public bool? isDataProtection { get; set; }
        /// <summary>
        /// Whether Exclusive Agent Catpuring is enabled for tenant
        /// </summary>
        public bool enableExclusiveCatpureFeature { get; set; }
        /// <summary>
        /// MEPreference
        /// </summary>
        public string mediaEnginePreference { get; set; }
        /// <summary>
        /// Voucher metadata
        /// </summary>
        public VoucherMetaData voucherMetaData { get; set; }
        /// <summary>
        /// Notifications
        /// </summary>
        public Notifications notifications { get; set; }
        /// <summary>
        /// Client Feature Flags
        /// </summary>
        public ClientFeatureFlags clientFeatureFlags { get; set; }
        /// <summary>
        /// Whether mic off
        /// </summary>
        public bool microphoneOff { get; set; }
        /// <summary>
        /// Whether user is domainSystem or not
        /// </summary>
        public bool isDomainSystem { get; set; }
        /// <summary>
        /// WhatsApp notification settings; may be null if the response omits them.
        /// </summary>
        public WhatsappNotification whatsappNotification { get; set; }

        /// <summary>
        /// Cohosting limit
        /// </summary>
        public int coHostLimit { get; set; }
        /// <summary>
        /// Extension string for the user.
        /// </summary>
        public string extension { get; set; }
        /// <summary>
        /// Defaults to 150 when the response does not supply a limit.
        /// </summary>
        public int copyPasteMailLimit { get; set; } = 150;
    }
    /// <summary>
    /// Feature Definition is a container for all the features which got discovered
    /// </summary>
    [Serializable]
    public class FeatureDiscoverability
    {
        /// <summary>
        /// Each feature gets its own counter object so none starts null.
        /// </summary>
        public Discoverability recording { get; set; } = new Discoverability();
        public Discoverability virtualBg { get; set; } = new Discoverability();
        public Discoverability fullScreen { get; set; } = new Discoverability();
    }
    /// <summary>
    /// Tracks how often a feature has been used against a limit.
    /// </summary>
    [Serializable]
    public class Discoverability
    {
        /// <summary>
        /// Zero when not supplied.
        /// </summary>
        public int limit { get; set; }
        public int usageCount { get; set; }

    }

    /// <summary>
    /// Whatsapp Notification Definition
    /// </summary>
    [Serializable]
    public class WhatsappNotification
    {
        /// <summary>
        /// Whether WhatsApp notifications are on, and the number they go to.
        /// </summary>
        public bool enabled { get; set; }
        public string number { get; set; }
        public bool usedWhatsappNotifFeature { get; set; }
    }
    /// <summary>
    /// Notification Definition
    /// </summary>
    [Serializable]
    public class Notifications
    {
        /// <summary>
        /// Per-channel notification switches.
        /// </summary>
        public bool enabledOnEmail { get; set; }
        public bool enabledOnSMS { get; set; }
    }
    /// <summary>
    /// ClientFeatureFlags Definition
    /// </summary>
    [Serializable]
    public class ClientFeatureFlags
    {
        /// <summary>
        /// Feature switches sent per client.
        /// </summary>
        public bool enableMsiMigration { get; set; }
        /// <summary>
        /// Nullable so "not sent" differs from an explicit zero.
        /// </summary>
        public uint? gridLayoutMaxTilesPerPage { get; set; }
        public bool disableChat { get; set; }
        public int debugLoggingLevel { get; set; }
    }

    /// <summary>
    /// Role definition
    /// </summary>
    [Serializable]
    public class Role
    {
        /// <summary>
        /// Role ID
        /// </summary>
        public string _id { get; set; }
        /// <summary>
        /// Role name
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Tenant ID
        /// </summary>
        public string tenantId { get; set; }
        /// <summary>
        /// Role actions
        /// </summary>
        public List<string> actions { get; set; }
    }

    /// <summary>
    /// Role action definition
    /// </summary>
    [Serializable]
    public class RoleAction
    {
        /// <summary>
        /// Role ID
        /// </summary>
        public string _id { get; set; }
        /// <summary>
        /// Role name
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// Role description
        /// </summary>
        public string description { get; set; }
    }

    /// <summary>
    /// JC object
    /// </summary>
    [Serializable]
    public class JcData
    {
        /// <summary>
        /// JC ID
        /// </summary>
        public string jcId { get; set; }
        /// <summary>
        /// JC Key
        /// </summary>
        public string jcKey { get; set; }
        /// <summary>
        /// BP user id
        /// </summary>
        public string bpUserId { get; set; }
    }

    /// <summary>
    /// Voucher flags attached to the profile.
    /// </summary>
    [Serializable]
    public class VoucherMetaData
    {
        public bool showSignUpVoucherCongrats { get; set; }
    }

    /// <summary>
    /// Whatsapp subscription result
    /// </summary>
    public class SubscribeWhatsapp
    {
        /// <summary>
        /// Result of a WhatsApp subscription request.
        /// </summary>
        public bool success { get; set; }
        public bool verification { get; set; }
    }
}
