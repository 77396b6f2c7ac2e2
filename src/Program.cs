/*
 * Starts the Windows Forms app and hands MainForm one string argument. The argument comes from the
 * app domain's activation data when present, otherwise from the first command-line argument.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace SafetyAudit
{
    static class Program
    {
        [STAThread]
        static void Main(string[] commandLine)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Stays empty when neither source supplies a value, so MainForm always receives a
            // non-null string.
            string args = "";
            // Activation data takes precedence; the three checks keep the index at 22 from
            // throwing on a null or empty array.
            if (System.AppDomain.CurrentDomain.SetupInformation.ActivationArguments != null &&
                System.AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData != null &&
                System.AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData.Length > 0)
                {
                    args = System.AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0];
                }
            // An ordinary start passes the file to open as the first command-line argument.
            else if (commandLine.Length > 0)
            {
                args = commandLine[0];
            }
            Application.Run(new MainForm(args));
        }
    }

    public partial class MainForm : Form
    {

        private struct tbType
        {
            public string tbName;
            public int tbLeft;
            public int tbWidth;
        };


    }
}
