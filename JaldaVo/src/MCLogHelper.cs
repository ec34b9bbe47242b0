using System;
using System.Threading.Tasks;

namespace JaldaVo
{
    /// <summary>
    /// The media-center sign-in kept for the current user: MCLogin saves the user and the token
    /// it got, and an empty token means signed out.
    /// </summary>
    public class MCLogHelper
    {
        private const string _sSubkey = "MCLogin";

        public class MCUser4Sync
        {
            public string User = "";
            public string Token = "";
        }

        public string GetMCUserToken()
        {
            return StaticSettings.GetCurrentUserString(_sSubkey, "Token");
        }

        /// <summary>
        /// Returns the token with the user name and the user's mail backgrounds, one a line.
        /// Signed out, all three are empty.
        /// </summary>
        public string GetMCUserToken(ref string sUser, ref string sBackgrounds)
        {
            string sToken = GetMCUserToken();
            sUser = "";
            sBackgrounds = "";
            if (!string.IsNullOrEmpty(sToken))
            {
                sUser = StaticSettings.GetCurrentUserString(_sSubkey, "User");
                using (MCMailTransfer trans = new MCMailTransfer())
                {
                    sBackgrounds = trans.GetBackgrounds(sToken);
                }
            }
            return sToken;
        }

        public async Task<MCUser4Sync> GetMCUser4Sync()
        {
            MCUser4Sync user = new MCUser4Sync();
            user.Token = GetMCUserToken();
            if (!string.IsNullOrEmpty(user.Token))
            {
                user.User = StaticSettings.GetCurrentUserString(_sSubkey, "User");
            }
            return user;
        }

        public void SaveMCUser(string sUser, string sToken)
        {
            StaticSettings.WriteCurrentUserString(_sSubkey, "User", sUser);
            StaticSettings.WriteCurrentUserString(_sSubkey, "Token", sToken);
        }

        public void LogoutMCUser()
        {
            StaticSettings.WriteCurrentUserString(_sSubkey, "Token", "");
        }
    }
}
