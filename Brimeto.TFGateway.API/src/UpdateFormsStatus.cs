/*
 * The state of a transaction that updates or imports forms: whether it has completed, and the ids
 * of the forms it stored and of those it refused.
 */
namespace Brimeto.TFGateway.API
{
    public class UpdateFormsStatus
    {
        public string TransactionId
        {
            set; get;
        }

        public bool Completed
        {
            set; get;
        }

        public string[] UpdatedFormIds
        {
            set; get;
        }

        public string[] FailedFormIds
        {
            set; get;
        }
    }
}
