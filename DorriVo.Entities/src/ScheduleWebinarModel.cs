/*
 * Extends ScheduleMeetingModel with a tree of webinar settings. Webinar holds the top switches and
 * links to nested Options, Registration, Activation and WebinarPortal objects. Options in turn
 * holds two Ticker entries for a ticker and a thank-you message.
 */
namespace DorriVo.Entities
{
    public class ScheduleWebinarModel : ScheduleMeetingModel
    {        
        public Webinar webinar { get; set; }
    }

    public class Webinar
    {
        public bool enabled { get; set; }
    
        /// <summary>
        /// broadcasting is a nullable bool, so it can be absent as well as true or false, unlike
        /// the plain enabled switch above it.
        /// </summary>
        public bool? broadcasting { get; set; }
        
        /// <summary>
        /// Each nested settings object starts null until it is assigned, so readers must check
        /// before walking into it.
        /// </summary>
        public Options options { get; set; }

        public Registration registration { get; set; }
      
        public Activation activation { get; set; }
       
        public string logoUrl { get; set; }
      
        public WebinarPortal webinarPortal { get; set; }
    }

    public class Options
    {
        public bool quesAns { get; set; }
        public bool practiceSession { get; set; }
        public bool allowGuests { get; set; }
      
        public bool record { get; set; }
      
        public bool onDemand { get; set; }
       
        public Ticker ticker { get; set; }
      
        /// <summary>
        /// thankYouMsg reuses the Ticker shape, which is an enabled switch plus its text.
        /// </summary>
        public Ticker thankYouMsg { get; set; }
      
        public bool comments { get; set; }
    }

    public class Ticker
    {
        public bool enabled { get; set; }
      
        public string text { get; set; }
    }

    public class Registration
    {
        public bool enabled { get; set; }
      
        public bool autoApprove { get; set; }
       
        /// <summary>
        /// closeBeforeDays is a plain int with no range check here, and it defaults to 0.
        /// </summary>
        public int closeBeforeDays { get; set; }
      
        public string hash { get; set; }
      
        public string url { get; set; }


    }

    public class Activation
    {
        public string hash { get; set; }
      
        public string url { get; set; }
    }

    public class WebinarPortal
    {
        public bool enabled { get; set; }
      
    }





}
