/*
 * Associates a name and a filter string with a symbol identifier.
 */
namespace Connect.Maps.WebAPI.DTOs
{
    public class GeoRuleSymbol
    {
        public string Name { get; set; }
        public string Filter { get; set; }
        public string SymbolId { get; set; }
    }




}
