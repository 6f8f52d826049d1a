/*
 * Sets the program up at startup: a TellaRix folder under the user's roaming application data
 * holds Settings.xml, and Registry gets the paths, the assembly version and the MAC address.
 * Settings are loaded before the engine and the main window are made, because the window's
 * constructor reads Registry.Settings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using TellaRix.Core;
using TellaRix.HelperClasses;
using TellaRix.Windows;

namespace TellaRix
{
    public partial class App
    {
        private void OnStartup(object sender, StartupEventArgs e)
        {
            // WorkingDir ends in a separator, as WorkingDir + "Temp" needs.
            Registry.WorkingDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TellaRix")
                                  + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(Registry.WorkingDir);
            Registry.SettingsFile = Registry.WorkingDir + "Settings.xml";
            Registry.CurrentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Registry.MacAddress = HelperFunctions.GetMacAddress();
            HelperFunctions.LoadSettings();
            new ClientEngine();
            new MainClientWindow().Show();
        }
    }
}
