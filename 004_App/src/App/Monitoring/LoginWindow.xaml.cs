/*
 * A login dialog that grants the admin level to the window that opened it. Configure stores the
 * logger, settings, enabled flag and owning Launcher, resets the buttons and error label, and
 * binds the window to itself. ApplyTexts then fills the captions. On a login click, the typed name
 * and password are compared with two StringTable entries. A match records LicenseInfo.Admin, hands
 * it to the Launcher and closes with DialogResult true. Any other input only reveals the error
 * label. Configure has to run before a login click, since the click handler calls the Launcher it
 * stores.
 */
using System.Windows;

namespace App.Monitoring
{
    public sealed partial class LoginWindow : Window
    {
        private FileLogger control;

        private Elrofen.Settings settings;

        private string proxyip = string.Empty;

        private string proxyport = string.Empty;

        private bool enabled = true;

        private Launcher parentWin;

        private LicenseInfo changedState;

        public LoginWindow()
        {
            InitializeComponent();
        }

        public void Configure(FileLogger ctr, Elrofen.Settings _settings, bool _enabled, Launcher _parentWin)
        {
            control = ctr;
            settings = _settings;
            enabled = _enabled;
            parentWin = _parentWin;
            // Puts the dialog in its starting state: focus on the user name, only the login button
            // usable and no error shown.
            btn_logout();
            DataContext = this;
        }

        private void btn_logout()
        {
            userNameBox.Focus();
            alternateButton.IsEnabled = false;
            loginButton.IsEnabled = true;
            errorLabel.Visibility = Visibility.Hidden;
        }

        public void ApplyTexts(string logoutLoading, string logoutBtn, string logoutBtn2, string idBtn, string IpBtn, string portBtn, string WpecUsrLable, string invalidUserLable, string winTitle, string pctBtnLBl, string usrType)
        {
            // The window title takes invalidUserLable. The login button shows logoutBtn2, which is
            // also kept in proxyip, and IpBtn is kept in proxyport.
            Title = invalidUserLable;
            serverLabel.Content = logoutLoading;
            errorLabel.Content = WpecUsrLable;
            titleLabel.Content = winTitle;
            alternateButton.Content = idBtn;
            proxyport = IpBtn;
            proxyip = logoutBtn2;
            loginButton.Content = proxyip;
        }

        public LicenseInfo GetLoginResult()
        {
            return changedState;
        }

        public void SetLoginResult(LicenseInfo _changedState)
        {
            changedState = _changedState;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return false to the caller.
            DialogResult = false;
            Close();
        }

        private void btnSetSettings_Click(object sender, RoutedEventArgs e)
        {
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so both fields must match
            // their entries exactly.
            if (userNameBox.Text.Equals(StringTable.GetString(786509820)) && passwordBox.Password.Equals(StringTable.GetString(786509806)))
            {
                SetLoginResult(LicenseInfo.Admin);
                // The Launcher is told about the new level before the dialog closes, so the caller
                // sees it once ShowDialog returns true.
                parentWin.ChangeUserLevel(GetLoginResult());
                DialogResult = true;
                Close();
            }
            else
            {
                errorLabel.Visibility = Visibility.Visible;
            }
        }
    }
}
