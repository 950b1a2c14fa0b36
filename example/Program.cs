using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CalroVex.MercuryCommonViewModels.WinFormControlsFromDiscovery;
using Unity;

namespace Example
{
    /// <summary>
    /// Starts the host: with no argument it loads the module and resolves every view model it
    /// registered; with "controls" it shows the module's Windows Forms controls in a window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            if (args.Length > 0 && args[0] == "controls")
            {
                ShowControls();
                return 0;
            }

            var container = Host.Start(Path.Combine(Path.GetTempPath(), "mercury-example"));
            var moduleAssembly = Type.GetType(Host.ModuleTypeName, true).Assembly;
            foreach (var registration in container.Registrations.Where(r => r.MappedToType.Assembly == moduleAssembly))
            {
                string result;
                try
                {
                    result = container.Resolve(registration.RegisteredType).GetType().Name;
                }
                catch (Exception e)
                {
                    var inner = e;
                    while (inner.InnerException != null)
                    {
                        inner = inner.InnerException;
                    }
                    result = inner.Message.Contains("PresentationFramework") || inner.Message.Contains("PresentationCore")
                        ? "not constructed here: needs WPF, which Mono lacks"
                        : $"not constructed ({inner.GetType().Name}: {inner.Message})";
                }
                Console.WriteLine($"{registration.RegisteredType.Name} -> {result}");
            }
            return 0;
        }

        /// <summary>
        /// A window with a progress bar at 40 %, a balance control fed a weight, and a pan's image.
        /// </summary>
        private static void ShowControls()
        {
            var pan = new PanState { ActionState = PanState.Actionstate.Tared };
            var form = new Form { Text = "Controls", ClientSize = new Size(520, 260) };
            var progress = new FancyProgressBar { Location = new Point(10, 10), Size = new Size(150, 50), Value = 40 };
            var balance = new BalanceControl { Location = new Point(180, 10), Weight = 12.3456, BalanceState = BalanceControl.BalanceStates.Steady };
            var panImage = new PictureBox { Location = new Point(10, 80), Size = new Size(32, 32), Image = pan.StateImage };
            form.Controls.AddRange(new Control[] { progress, balance, panImage });
            Application.Run(form);
        }
    }
}
