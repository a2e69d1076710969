/*
 * Per-feature delete outcome: the feature id paired with one of three statuses.
 */
namespace Connect.Features.API
{
    public enum DeleteStatusType
    {
        AlreadyDeleted,
        Deleted,
        NotExists
    }

    public class DeletedFeatureStatus
    {
        public DeleteStatusType Status { get; set; }
        public string FeatureId { get; set; }
    }
}
