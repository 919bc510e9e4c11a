using System;
using Newtonsoft.Json;

namespace CalsaTo.Integrations.Common.OAuth
{
    /// <summary>
    /// The token endpoint's answer, kept with the time it was received.
    /// </summary>
    public class AccessTokenDetails
    {
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }

        [JsonIgnore]
        public DateTime ReceivedUtc { get; set; } = DateTime.UtcNow;

        [JsonIgnore]
        public bool IsExpired => DateTime.UtcNow >= ReceivedUtc.AddSeconds(expires_in);
    }
}
