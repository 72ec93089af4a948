using System.Windows.Forms;

namespace Obsalin
{
    /// <summary>
    /// The window the host shows for a plug-in, filled by the plug-in's form.
    /// </summary>
    public class FrmTemplate : Form
    {
        public FrmTemplate(Account account, object frmMenu, Form plugin)
        {
            Text = account.Code;
            Owner = frmMenu as Form;
            Size = new System.Drawing.Size(900, 650);
            plugin.TopLevel = false;
            plugin.FormBorderStyle = FormBorderStyle.None;
            plugin.Dock = DockStyle.Fill;
            Controls.Add(plugin);
            plugin.Show();
        }
    }
}
