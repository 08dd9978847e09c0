/*
 * Resolves the two external file paths at start-up and owns the one shared ApplicationData. The
 * constructor takes both paths from user settings. It asks the COM options manager only for a path
 * whose setting is empty. It then fixes the executable's folder as the folder for the data file
 * and creates a default data object. Save and Load pass that folder to ApplicationData. Load
 * replaces the shared object only when deserialization yields one. OnExit writes the current paths
 * back to the settings.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;

namespace PTest
{

    public partial class App
    {

        /// <summary>
        /// Static so that PTestModel, through PTestData, always reads whichever instance Load last
        /// installed.
        /// </summary>
        public static  ApplicationData appData;
        private readonly string _appPath;
        public string sidexisFile;
        public string slidaFile;
        
        private App()
        {
            slidaFile = PTest.Properties.Settings.Default.SlidaPath;            
            sidexisFile = PTest.Properties.Settings.Default.SidexisPath;

            // Any failure here is swallowed and the paths keep their setting values. For example,
            // an unregistered ProgID makes GetTypeFromProgID return null, and then CreateInstance
            // throws.
            try
            {
                Type OpMType;
                NGOptMan.IOptionsManager OptionMgr;

                OpMType = Type.GetTypeFromProgID("SIDEXISNG.OptionsManager");
                OptionMgr = (NGOptMan.IOptionsManager)Activator.CreateInstance(OpMType);

                // A non-empty setting always wins over the options manager. If the option itself
                // is empty, Path.Combine yields the bare name "Sidexis.exe".
                if (sidexisFile == string.Empty)
                {                    
                    sidexisFile = OptionMgr.GetOption("SidexisPath", "");
                    sidexisFile = Path.Combine(sidexisFile, "Sidexis.exe");
                }
                
                if (slidaFile == string.Empty)
                {                    
                    slidaFile = OptionMgr.GetOption("Sifiledb.ini/FromStation0/File", "");
                }
            }
            catch (Exception )
            {
                // ignored
            }
            
            _appPath = Assembly.GetExecutingAssembly().Location;
            // For example, "C:\Tools\PTest.exe" becomes "C:\Tools\". The trailing backslash is
            // required because ApplicationData appends its file name by plain concatenation.
            _appPath = GetDirWithTrailingBackslash(Path.GetDirectoryName(_appPath));
            appData = new ApplicationData();
        }

        /// <summary>
        /// Gets the application data structure
        /// </summary>
        public PTestModel PTestData
        {
            get { return appData.Model; }
        }

        public void Save()
        {
            ApplicationData.Save(appData, _appPath);
        }

        public void Load()
        {
            // Replaces the shared data object only if loading succeeds; a failed load keeps it.
            ApplicationData loaded;
            ApplicationData.Load(out loaded, _appPath);
            if (loaded != null)
                appData = loaded;
        }


        /// <summary>
        /// control the path format
        /// </summary>
        /// <param name="directory"></param>
        /// <returns></returns>
        internal static string GetDirWithTrailingBackslash(string directory)
        {
            if (directory.Substring(directory.Length - 1, 1) != "\\")
                directory += "\\";

            return directory;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Values found through the options manager are saved too, so on the next start the
            // settings are non-empty and the lookup is skipped.
            PTest.Properties.Settings.Default.SlidaPath = slidaFile;
            PTest.Properties.Settings.Default.SidexisPath = sidexisFile;
            PTest.Properties.Settings.Default.Save();
            base.OnExit(e);
        }
    }
}
