/*
 * Runs test work on one shared STA Windows Forms thread: a hidden control created there marshals
 * delegates to it, while a timer on that thread closes every open form except the three host form
 * types.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obsalin.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obsalin.Tests
{
    /// <summary>
    /// One Windows Forms thread for all tests; a timer on it closes the message boxes the plug-in opens.
    /// </summary>
    public static class Ui
    {
        private static readonly Control Pump = StartPump();

        private static Control StartPump()
        {
            var ready = new TaskCompletionSource<Control>();
            var thread = new Thread(() =>
            {
                var closer = new System.Windows.Forms.Timer { Interval = 100, Enabled = true };
                closer.Tick += (sender, e) =>
                {
                    // The list is copied first because closing a form removes it from OpenForms
                    // during the loop.
                    foreach (var form in Application.OpenForms.Cast<Form>().ToList())
                        if (!(form is FrmMenu || form is FrmTemplate || form is FrmWithCallBack)) form.Close();
                };
                var pump = new Control();
                // The handle must exist before Invoke can marshal calls to this thread.
                pump.CreateControl();
                ready.SetResult(pump);
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            // Blocks the first caller until the pump control is ready.
            return ready.Task.Result;
        }

        public static T Run<T>(Func<T> work)
        {
            // Invoke waits until the delegate finishes on the pump thread.
            return (T)Pump.Invoke(work);
        }

        public static void Run(Action work)
        {
            Pump.Invoke(work);
        }
    }
}
