using System.Diagnostics;
using System.Reflection;
using WordRake.Core.Addin;

namespace Telbeno.Zalsatia.TaskPane.ViewModels
{
    /// <summary>
    /// Provides Version Implentation for Wordrake
    /// </summary>
    public class VersionImplementation : IVersionInfo
    {
        /// <summary>
        /// Every field is read once, when the object is built, from the add-in's own assembly.
        /// </summary>
        private string _AddinVersion = FileVersionInfo.GetVersionInfo(typeof(VersionImplementation).Assembly.Location).FileVersion;

        public string AddinVersion
        {
            get { return _AddinVersion; }
            // Each setter ignores the value it is given and reads the figure from the add-in's
            // assembly again.
            set { _AddinVersion = FileVersionInfo.GetVersionInfo(typeof(VersionImplementation).Assembly.Location).FileVersion; }
        }

        private string _AddinAssemblyName = typeof(VersionImplementation).Assembly.GetName().Name;

        public string AddinAssemblyName
        {
            get { return _AddinAssemblyName; }
            set { _AddinAssemblyName = typeof(VersionImplementation).Assembly.GetName().Name; }
        }

        private int _AddinMajorVersion = FileVersionInfo.GetVersionInfo(typeof(VersionImplementation).Assembly.Location).FileMajorPart;

        public int AddinMajorVersion
        {
            get { return _AddinMajorVersion; }
            set { _AddinMajorVersion = FileVersionInfo.GetVersionInfo(typeof(VersionImplementation).Assembly.Location).FileMajorPart; }
        }

        /// <summary>
        /// This holds the same file version string as AddinVersion.
        /// </summary>
        private string _DetailedVersionInfo = FileVersionInfo.GetVersionInfo(typeof(VersionImplementation).Assembly.Location).FileVersion;

        public string DetailedVersionInfo
        {
            get { return _DetailedVersionInfo; }
            set { _DetailedVersionInfo = FileVersionInfo.GetVersionInfo(typeof(VersionImplementation).Assembly.Location).FileVersion; }
        }
    }
}
