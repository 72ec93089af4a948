using System;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace Obsalin
{
    /// <summary>
    /// The base of a plug-in form: its account, the host's menu it reports to, and the session it
    /// keeps in a file of its own.
    /// </summary>
    public class FrmWithCallBack : Form
    {
        public readonly Account Account;

        public readonly object FrmMenu;

        public readonly string ToolName;

        public AppSession Session { get; }

        protected Browser Browser;

        protected Driver Driver;

        public FrmWithCallBack(Account account, object frmMenu)
        {
            Account = account;
            FrmMenu = frmMenu;
            ToolName = account.Code;
            Session = File.Exists(SessionPath)
                ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionPath))
                : new AppSession(account.Code, ToolName, new AppSettings());
        }

        public string SessionPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sessions", Account.Code + "-" + Account.Id + ".json");

        public void SaveSession(bool indented)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SessionPath));
            File.WriteAllText(SessionPath, JsonConvert.SerializeObject(Session, indented ? Formatting.Indented : Formatting.None));
        }

        public void StopScrape()
        {
            Session.IsProcessing = false;
        }

        public void ShowSuccessDialog(string message, bool isOwned)
        {
            MessageBox.Show(isOwned ? this : null, message, ToolName, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            StopScrape();
            base.OnFormClosed(e);
        }
    }
}
