/*
 * Entry point for the application. It allows only one running instance and then starts WPF, and
 * the bootstrapper declared in App.xaml builds the rest. Any exception during startup or the run
 * is caught and shown in a fatal-error box with the command line and exception details, so the
 * user can copy and report it.
 */
namespace Brarozo.GenHealthCheck.UI
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Microsoft.Shell;
    using System.Text;

    using Caliburn.Micro;

    using Brarozo.GenHealthCheck;
    using Brarozo.GenHealthCheck.UI.Framework;
    using Brarozo.IfxLite;
    using Brarozo.IfxLite.MsgBox.Wpf;

    public partial class App : Application, ISingleInstanceApp
    {
        /// <summary>
        /// The label is the key that identifies this application for single-instance detection, so
        /// every build that must exclude the others needs the same value.
        /// </summary>
        private const string PIHC_UNIQUE_LABEL = "PIHC_455D8F68-6D91-49A1-A43F-6160D59EE6DB_LABEL";

        /// <summary>
        /// WPF requires the entry thread to be single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // A second launch fails this check and simply returns without showing anything.
            if (SingleInstance<App>.InitializeAsFirstInstance (PIHC_UNIQUE_LABEL))
            {
                try
                {
                    // Runs before the App is created, so the error dialog can be exercised by a
                    // startup failure.
                    CheckForLoadErrorTest ();
                    var app = new App ();
                    app.InitializeComponent ();
                    app.Run ();
                }
                catch (Exception ex)
                {
                    // Run only catches what escapes the message loop. The dialog is created
                    // directly because the application may never have initialised.
                    var msgFactory = new MsgBoxFactory ();
                    var errMessage = new StringBuilder ();
                    errMessage.AppendLine ("Fatal error trapped while starting the Pre-Installer Health Check").AppendLine ()
                        .AppendFormat ("Press [Ctrl+C] to copy the details of this message to the clipboard and send it to {0} plus any details of what you were trying to do", "support@helpdesk.example").AppendLine ().AppendLine ()
                        .AppendFormat("CMDLINE=[{0}]", Environment.CommandLine).AppendLine().AppendLine()
                        .AppendLine(ex.ExceptionToDetailsString()).AppendLine();
                    msgFactory.Show (errMessage.ToString (), "Fatal Error in Pre-Installer Health Check", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        private static void CheckForLoadErrorTest()
        {
            // The switch is found by a case-insensitive substring search of the whole command
            // line.
            if (Environment.CommandLine.IndexOf ("/LOAD_ERROR_TEST", StringComparison.OrdinalIgnoreCase) != -1)
            {
                try
                {
                    // The inner exception is wrapped so the dialog shows a nested exception chain.
                    throw new DivideByZeroException ("Hello world - this is a test error so don't panic");
                }
                catch (DivideByZeroException ex)
                {
                    throw new GenHealthCheckException (ex, "This is a test of the big bang error handling dialog");
                }
            }
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // Arguments passed on by a later launch are ignored, and the call always reports
            // success.
            return true;
        }
  }
}
