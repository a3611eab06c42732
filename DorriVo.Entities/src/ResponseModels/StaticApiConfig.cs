using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class StaticApiConfig
    {
        public Wtc wtc { get; set; }
        /// <summary>
        /// Lower-case to bind the JSON key as it stands.
        /// </summary>
        public List<string> knownriltenants { get; set; }
    }

    /// <summary>
    /// Ott, Cloud and Sollera share one shape with a single jm field, each under its own key.
    /// </summary>
    public class Wtc
    {
        public Ott ott { get; set; }
        public Cloud cloud { get; set; }
        public Sollera sollera { get; set; }
    }

    public class Ott
    {
        public string jm { get; set; }
    }

    public class Cloud
    {
        public string jm { get; set; }
    }

    public class Sollera
    {
        public string jm { get; set; }
    }

}
