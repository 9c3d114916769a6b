// Stand-in for the vendor's web-API client: one event of an API response.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GarmeTo.Models
{
    public class GarmeToEventData
    {
        public string EventName { get; set; }

        /// <summary>The application the response is for.</summary>
        public string AppName { get; set; }

        /// <summary>The event's own data.</summary>
        public JObject Data { get; set; }

        public override string ToString()
        {
            return $"{EventName} for {AppName}: {Data?.ToString(Formatting.None)}";
        }
    }
}
