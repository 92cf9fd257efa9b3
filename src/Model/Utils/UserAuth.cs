/*
 * Bundles a username, password and auth provider into one credential value.
 */
using System;

namespace DE.Model.Utils
{
    public struct UserAuth
    {
        public String username;
        public String password;
        public String authprovider;
    }
}
