// Stand-in for the host program that loads the plug-in: its start, its menu form with the count the
// plug-in reports, one account, and buttons for Start, Stop and Reset count.
using System;
using System.Windows.Forms;

namespace Obsalin.Host
{
    public class FrmMenu : Form
    {
        public readonly Label LblCount = new Label { Text = "0", Top = 45, Left = 10 };

        public readonly IPlugin2 Plugin;

        public FrmMenu(Account account)
        {
            Plugin = new AppPlugin(account, this);
            Text = Plugin.Name();
            Controls.Add(LblCount);
            AddButton("Start", 10, () =>
            {
                var run = Plugin.Start();
                if (run.IsFaulted) MessageBox.Show(run.Exception.InnerException.Message);
            });
            AddButton("Stop", 95, Plugin.Stop);
            AddButton("Reset count", 180, Plugin.ResetCount);
            Load += (sender, e) => Plugin.PluginForm().Show();
        }

        private void AddButton(string text, int left, Action click)
        {
            var button = new Button { Text = text, Left = left, Top = 10, Width = 80 };
            button.Click += (sender, e) => click();
            Controls.Add(button);
        }

        public void sendCountent(Account account, string count)
        {
            LblCount.Text = count;
        }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.Run(new FrmMenu(new Account { Code = "Obsalin", Id = args.Length > 0 ? args[0] : "1" }));
        }
    }
}
