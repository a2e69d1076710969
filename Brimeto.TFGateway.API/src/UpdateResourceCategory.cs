/*
 * Puts a resource of the gateway, named by its id, into a category.
 */
namespace Brimeto.TFGateway.API
{
    public class UpdateResourceCategory
    {
        public string ResourceId
        {
            set; get;
        }

        public string Category
        {
            set; get;
        }
    }
}
