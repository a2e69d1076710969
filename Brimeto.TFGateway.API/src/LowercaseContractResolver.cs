/*
 * Json.NET resolver that lowercases property names with the invariant culture but keeps dictionary
 * keys as given, so Form metadata keys keep their mixed case.
 */
using Newtonsoft.Json.Serialization;

namespace Brimeto.TFGateway.API
{
    public class LowercaseContractResolver : DefaultContractResolver
    {
        protected override string ResolveDictionaryKey(string dictionaryKey)
        {
            return dictionaryKey;
        }

        protected override string ResolvePropertyName(string propertyName)
        {
            return propertyName.ToLowerInvariant();
        }
    }
}
