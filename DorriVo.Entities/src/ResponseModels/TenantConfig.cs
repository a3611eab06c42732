/*
 * Per-tenant switches: screenshot blocking, allowed private IPs held as a list of string lists,
 * and recording settings.
 */
using System.Collections.Generic;

namespace DorriVo.Entities.ResponseModels
{
    public class TenantConfig
    {
        public bool disableScreenShot { get; set; }
        public List<List<string>> Allowedprivateips { get; set; }

        public RecordingConfig RecordingConfig { get; set; }
    }
}
