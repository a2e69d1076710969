/*
 * The signed-in user as the gateway reports it.
 */
namespace Brimeto.TFGateway.API
{
    public class UserResponse
    {
        public User User
        {
            set; get;
        }
    }
}
