using System;
using System.Threading.Tasks;
using System.Windows;

using TranslationByMarkupExtension;

namespace JaldaVo
{
    /// <summary>
    /// Asks for the media-center user and password and signs in. DialogResult is true once the
    /// sign-in gave a token, which MCLogHelper then returns.
    /// </summary>
    public partial class MCLogin : Window
    {
        public MCLogin()
        {
            InitializeComponent();

            Title = TranslationManager.Instance.Translate("mc.Login").ToString();
            m_txtUser.Text = TranslationManager.Instance.Translate("LoginUserName").ToString();
            m_txtPwd.Text = TranslationManager.Instance.Translate("LoginPassword").ToString();

            m_User.Focus();
        }

        /// <summary>
        /// Signs in through SLSync and keeps the token for this user. Without a token that
        /// SLSync.IsValidToken accepts, the kept one is dropped and false is returned. owner is
        /// the asking window, or null.
        /// </summary>
        public static bool CheckAndSaveLogin(string sUser, string sPwd, Window owner)
        {
            // run on the thread pool, so the awaits inside Login do not wait for this thread
            string sToken = Task.Run(() => SLSync.Login(sUser, sPwd)).Result;
            if (sToken != null)
            {
                sToken = sToken.Trim().Trim('"');
            }

            MCLogHelper helper = new MCLogHelper();
            if (string.IsNullOrEmpty(sToken) || !Task.Run(() => SLSync.IsValidToken(sToken)).Result)
            {
                helper.LogoutMCUser();
                return false;
            }
            helper.SaveMCUser(sUser, sToken);
            return true;
        }

        private void OnOkClicked(object sender, RoutedEventArgs e)
        {
            if (CheckAndSaveLogin(m_User.Text.Trim(), m_Pwd.Password, this))
            {
                DialogResult = true;
                return;
            }
            m_Pwd.Clear();
            m_Pwd.Focus();
        }
    }
}
