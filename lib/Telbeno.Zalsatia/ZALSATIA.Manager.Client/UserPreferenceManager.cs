using System;
using System.IO;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.ZALSATIA.Manager.Client
{
    /// <summary>
    /// Saves the user's preferences to the user preferences file that <see cref="Preferences"/> reads.
    /// </summary>
    public class UserPreferenceManager
    {
        /// <summary>
        /// Writes the user preferences, creating the folder if needed. A failure is logged, not thrown.
        /// </summary>
        /// <param name="userPreferencesXml">The whole &lt;UserPreferences&gt; element as text.</param>
        public void SaveUserPreferenceToDb(string userPreferencesXml)
        {
            try
            {
                string path = Preferences.UserFilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, userPreferencesXml);
            }
            catch (Exception ex)
            {
                AddInTrace.WriteException(ex);
            }
        }
    }
}
