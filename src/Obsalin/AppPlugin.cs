/*
 * Wraps one account as a plugin whose template form hosts a per-account plugin form; Start, Stop
 * and ResetCount forward to that plugin form.
 */
using System;
using System.Threading.Tasks;

namespace Obsalin
{
	public class AppPlugin : IPlugin2
	{
		public readonly Account Account;

		public readonly FrmTemplate FrmTemplate;

		public readonly FrmEncuentra24Colombia FrmPlugin;

		public AppPlugin(Account account, dynamic frmMenu)
		{
            Account = account;
			FrmPlugin = new FrmEncuentra24Colombia(account, frmMenu);
			// Built after FrmPlugin because the template form receives it.
			FrmTemplate = new FrmTemplate(account, frmMenu, FrmPlugin);
        }

		public string Name()
		{
			return Account.Code + Module1.SERT("䵖", 1869041015) + Account.Id;
		}

		public FrmTemplate PluginForm()
		{
			return FrmTemplate;
		}

		public Task Start()
		{
			try
			{
				FrmPlugin.Start();
			}
			catch (Exception ex)
			{
				// Errors surface as a faulted task, not a thrown exception.
				return Task.FromException(ex);
			}
			return Task.CompletedTask;
		}

		public void Stop()
		{
			FrmPlugin.Close();
		}

        public void ResetCount()
        {
            FrmPlugin.ResetCount();
        }
	}
}
