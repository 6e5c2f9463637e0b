/*
 * Sets process-wide Json.NET defaults, so a later JsonConvert call gives indented, camelCase JSON
 * with a "$type" entry on each object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace SydaTia.Service
{
    public static class Bootstrap
    {
        public static void Initialize()
        {
            JsonConvert.DefaultSettings = () =>
            {
                return new JsonSerializerSettings
                {
                    Formatting = Formatting.Indented,
                    TypeNameHandling = TypeNameHandling.Objects,
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                };
            };
        }
    }
}
