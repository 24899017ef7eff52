using System.Collections.Specialized;
using System.Configuration;

namespace TicketPrinter.Properties
{
    /// <summary>
    /// Per-user program preferences kept by .NET's application settings in the user's
    /// user.config; Save() writes them there.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Whether .ticx files are to be opened with this program.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool setFileAssociation
        {
            get { return (bool)this["setFileAssociation"]; }
            set { this["setFileAssociation"] = value; }
        }

        /// <summary>
        /// Whether the licence window is shown at start-up; cleared once a licence is registered.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowRegistrationOnStartup
        {
            get { return (bool)this["ShowRegistrationOnStartup"]; }
            set { this["ShowRegistrationOnStartup"] = value; }
        }

        /// <summary>
        /// The language code passed to the film search and artwork look-ups.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("en")]
        public string language
        {
            get { return (string)this["language"]; }
            set { this["language"] = value; }
        }

        /// <summary>
        /// The recently opened ticket files; starts empty.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public StringCollection recentFiles
        {
            get { return (StringCollection)this["recentFiles"]; }
            set { this["recentFiles"] = value; }
        }
    }
}
