/*
 * Token that groups child tokens in a list that starts empty and, lacking a setter, cannot be
 * swapped out.
 */
using System.Collections.Generic;

namespace Connect.Maps.WebAPI.DTOs.ExpressionTokens
{
    public class GeoExpressionTokens : GeoExpressionTokenBase
    {
        public GeoExpressionTokens()
        {
            Tokens = new List<GeoExpressionTokenBase>();
        }

        public List<GeoExpressionTokenBase> Tokens { get; }
    }
}
