using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace Core.Common.Entities.Settings
{
    /// <summary>
    /// A program that can open a file: the file that is the program (ComponentPath) and the command
    /// that opens a file with it, where {0} stands for the file.
    /// </summary>
    public class ApplicationInfo
    {
        private Icon _icon;

        public ApplicationInfo()
        {
        }

        /// <summary>
        /// The program at the path, opening a file given as its only argument.
        /// </summary>
        public ApplicationInfo(string path)
        {
            ComponentPath = path;
            PathToExecute = "\"" + path + "\" \"{0}\"";
            try
            {
                FriendlyName = FileVersionInfo.GetVersionInfo(path).FileDescription;
            }
            catch (IOException)
            {
            }
        }

        public ApplicationInfo(string name, string pathToExecute, string componentPath)
        {
            FriendlyName = name;
            PathToExecute = pathToExecute;
            ComponentPath = componentPath;
        }

        public string ComponentPath { get; set; }

        public string PathToExecute { get; set; }

        public string FriendlyName { get; set; }

        /// <summary>
        /// The friendly name, or the program's file name when it has none.
        /// </summary>
        [XmlIgnore]
        public string Name => string.IsNullOrEmpty(FriendlyName) ? Path.GetFileNameWithoutExtension(ComponentPath) : FriendlyName;

        /// <summary>
        /// The program's own icon, read on first use.
        /// </summary>
        [XmlIgnore]
        public Icon Icon => _icon ?? (_icon = Icon.ExtractAssociatedIcon(ComponentPath));
    }
}
