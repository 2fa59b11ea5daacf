using System;
using System.Windows.Forms;
using Ralronix.CLR.Controller;
using Ralronix.CLR.UI.ClrCtrls;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// The laser radar program.
    ///   ClrSoftware                                  main window, connects to DefaultCLRSystem
    ///   ClrSoftware host:port[,name]                 the same, with this instrument
    ///   ClrSoftware host:port KEYWORD args...        runs one action, prints its result
    ///   ClrSoftware host:port TargetName x,y,z[,i,j,k]... [Setting=value]...  runs one target
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length > 1)
                return CommandLine.Run(args);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            ClrController controller = new ClrController();
            if (args.Length == 1)
                controller.Session.Prefs.DefaultCLRSystem = args[0];

            MainForm main = new MainForm();
            main.UI = new ClrUI();
            main.Controller = controller;
            Application.Run(main);
            if (controller.Session.Connection.Connected)
                controller.Session.Connection.Disconnect();
            return 0;
        }
    }
}
