/*
 * Fetches profile data asynchronously with an AuthenticationToken: chosen properties for one
 * principal as a String map, the same for many principals as a nested map, or a profile link Uri.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Fusion {
    public interface IUserProfile {
        Task<IDictionary<String, String>>           GetProfile( AuthenticationToken authenticationToken, String principal, params String[] properties);
        Task<IDictionary<String, IDictionary<String, String>>>  GetProfiles( AuthenticationToken authenticationToken, params String[] properties);
        Task<Uri>                                   GetProfileLink( AuthenticationToken authenticationToken, String principal);
    }
}
