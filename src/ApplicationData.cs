/*
 * Persists the model as XML in a file named ApplicationData.xml inside a given folder. The folder
 * string is joined to the name without a separator, so it must already end in a backslash. Load
 * first writes a default file if none exists, then deserializes it. Errors on either side are
 * shown in a message box instead of being thrown. On error, Load returns null through its out
 * parameter.
 */
using System.Xml.Serialization;
using System.IO;
using System;
using PTest.Properties;
using System.Windows;

namespace PTest
{
    public class ApplicationData  
    {

        const string XmlFileName = "ApplicationData.xml";
        
        public PTestModel Model { get; set; }
        
        public ApplicationData()
        {
            // XmlSerializer builds instances through this constructor, so Model starts as a
            // default model before the XML values are applied.
            Model = new PTestModel();
        }


        public static void Load(out ApplicationData appData, string strDataPath)
        {
             
                try
                {
                    string strPath = strDataPath + XmlFileName;
                    var f = new FileInfo(strPath);
                    // On first use, a default file is written so that the read below has something
                    // to open. If that save fails, opening the file throws as well, and Load ends
                    // with a second message and a null result.
                    if (!f.Exists)
                    {
                        Save(new ApplicationData(), strDataPath);       // erzeuge file
                    }
                   
                    using var fileStream = new FileStream(strPath, FileMode.Open, FileAccess.Read);
                    var serializer = new XmlSerializer(typeof(ApplicationData));
                    appData = (ApplicationData)serializer.Deserialize(fileStream);
                }
                catch (Exception e)
                {
                    appData = null;
                    MessageBoxEx.Show(Resources.ApplicationName, Resources.ApplicationData_ErrorLoad + "\n"+e.Message,
                    MessageBoxButton.OK, MessageBoxExImage.Error);
                }
                    
           
        }

        public static void Save(ApplicationData appData, string strDataPath)
        {
            try
            {
                string strPath = strDataPath + XmlFileName;
                // FileMode.Create truncates an existing file, so each save replaces the whole
                // previous content.
                using var fileStream = new FileStream(strPath, FileMode.Create, FileAccess.Write);
                var serializer = new XmlSerializer(typeof(ApplicationData));
                serializer.Serialize(fileStream, appData);
                fileStream.Flush();
            }
            catch (Exception e)
            {
                MessageBoxEx.Show(Resources.ApplicationName, Resources.ApplicationData_ErrorSave + "\n" + e.Message,
                    MessageBoxButton.OK, MessageBoxExImage.Error);
            }        
        }
    }
}
