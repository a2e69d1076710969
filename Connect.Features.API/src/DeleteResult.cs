/*
 * Result of a delete request, carrying one status per feature.
 */
namespace Connect.Features.API
{
    public class DeleteResult
    {
        public DeletedFeatureStatus[] DeletedStatuses { get; set; }
    }
}
