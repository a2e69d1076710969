/*
 * Page header item that adds no properties; its constructor only sets Type to PageHeader.
 */
namespace Connect.Maps.WebAPI.DTOs.Template
{
    public class PageHeaderModel : FieldModelBase
    {
        public PageHeaderModel()
        {
            Type = FieldType.PageHeader;
        }
    }
}
