// Stand-in for AgileConfig.Client (not served by any registry), the client of a configuration
// server. It contacts none of the server nodes it is given: ConnectAsync reads the app's keys from
// a local JSON file holding one object of key/value pairs, the file named by the environment
// variable AGILECONFIG_FILE, else agileconfig.{env}.json beside the program.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace AgileConfig.Client
{
    public class ConfigClient
    {
        public const string FileVariable = "AGILECONFIG_FILE";

        private Dictionary<string, string> data = new Dictionary<string, string>();

        public ConfigClient(string appId, string secret, string serverNodes, string env)
        {
            AppId = appId;
            Env = env;
        }

        public string AppId { get; }

        public string Env { get; }

        public string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable(FileVariable)
                    ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, $"agileconfig.{Env}.json");
            }
        }

        /// <summary>Loads the keys; a key missing from the file reads as null.</summary>
        public Task<bool> ConnectAsync()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"Configuration file not found (set {FileVariable}): {path}", path);
            }
            var values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(File.ReadAllText(path));
            var loaded = new Dictionary<string, string>();
            foreach (var pair in values)
            {
                loaded[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            }
            data = loaded;
            return Task.FromResult(true);
        }

        public string this[string key]
        {
            get
            {
                string value;
                return data.TryGetValue(key, out value) ? value : null;
            }
        }
    }
}
