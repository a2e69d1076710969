/*
 * Paging inputs. Both are nullable, so a request may omit either one, and no range is checked
 * here.
 */
namespace Connect.Maps.WebAPI.DTOs.Base
{
    public interface IGeoPagedRequest
    {
        int? StartIndex { get; set; }
        int? PageSize { get; set; }
    }

    public abstract class GeoPagedRequest : IGeoPagedRequest
    {
        public int? StartIndex { get; set; }
        public int? PageSize { get; set; }
    }
}
