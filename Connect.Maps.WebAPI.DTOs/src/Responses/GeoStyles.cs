/*
 * Style response shapes with name, image, line style and weight, and colours and fill opacity held
 * as integers, plus their generic list.
 */
using Connect.Maps.WebAPI.DTOs.Base;

namespace Connect.Maps.WebAPI.DTOs.Responses
{
    public class GeoStyle : GeoResource
    {
        public string Name { get; set; }
        public string Image { get; set; }
        public int LineColor { get; set; }
        public string LineStyle { get; set; }
        public int LineWeight { get; set; }
        public int FillColor { get; set; }
        public int FillOpacity { get; set; }
    }

    public class GeoStyles : GeoResourceList<GeoStyle>
    {
    }
}
