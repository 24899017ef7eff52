// Stand-in for the maker's licence and update client (Registration), which no registry here
// serves and whose licence and update server cannot be had. It always refuses: no licence it
// loads, imports or activates is ever Valid, Licensed or Trial, and the update check never finds
// an update. Only the members that TicketPrinter uses.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Registration
{
    /// <summary>
    /// Every status a licence can have.
    /// </summary>
    public enum LicenseStatus
    {
        Valid,
        Licensed,
        Trial,
        Expired,
        TrialExpired,
        Banned,
        Invalid,
        InvalidInfo,
        NotFound,
        MaxRegistrationsExceeded
    }

    /// <summary>
    /// Who a licence is registered to, with which code, on which machine.
    /// </summary>
    public class LicenseInfo
    {
        public string RegistrationCode { get; set; }
        public string machineHash { get; set; }
        public string RegisteredToFirstName { get; set; }
        public string RegisteredToLastName { get; set; }
        public string RegisteredToEmail { get; set; }
    }

    /// <summary>
    /// A licence: its status, the reason for it, the registration details and the trial days.
    /// </summary>
    public class ProductLicense
    {
        public ProductLicense(LicenseStatus status, string statusReason)
        {
            Status = status;
            StatusReason = statusReason;
            LicenseInfo = new LicenseInfo();
        }

        public LicenseStatus Status { get; private set; }
        public string StatusReason { get; private set; }
        public LicenseInfo LicenseInfo { get; private set; }
        public int TrialDays { get; set; }
        public int TrialDaysLeft { get; set; }
    }

    /// <summary>
    /// A release offered by the update server: its version, where to download it and its notes.
    /// An empty Version means no update.
    /// </summary>
    public class UpdateInfo
    {
        public string Version { get; set; }
        public string DownloadURL { get; set; }
        public string releaseNotes { get; set; }
    }

    /// <summary>
    /// Loads, saves and activates licences. Checking a licence needs the maker's server, which
    /// cannot be had, so every licence found is refused as Invalid and a missing one is NotFound.
    /// </summary>
    public class ProductLicenseManager
    {
        private const string refusal = "This build cannot verify licences: the licence server is not available.";

        /// <summary>
        /// Takes the RSA public key XML that licences would be checked against; nothing is
        /// checked here, so it is not kept.
        /// </summary>
        public ProductLicenseManager(string publicKeyXml)
        {
        }

        public string ProductName { get; set; }

        /// <summary>
        /// A missing file gives NotFound; a file that exists is refused as Invalid.
        /// </summary>
        public ProductLicense LoadLicenseFromFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return new ProductLicense(LicenseStatus.NotFound, "License file not found");
            }
            return new ProductLicense(LicenseStatus.Invalid, refusal);
        }

        /// <summary>
        /// A missing HKCU\Software\vendor\product\Registration key gives NotFound; a key that
        /// exists is refused as Invalid.
        /// </summary>
        public ProductLicense LoadLicenseFromRegistry(string vendorName, string productName)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath(vendorName, productName)))
            {
                if (key == null)
                {
                    return new ProductLicense(LicenseStatus.NotFound, "License not found in the registry");
                }
            }
            return new ProductLicense(LicenseStatus.Invalid, refusal);
        }

        /// <summary>
        /// Writes the licence's status, reason and registration details to an XML file.
        /// </summary>
        public void SaveLicenseToFile(string fileName, ProductLicense license)
        {
            new XElement("License",
                new XElement("Status", license.Status),
                new XElement("StatusReason", license.StatusReason),
                new XElement("RegistrationCode", license.LicenseInfo.RegistrationCode),
                new XElement("RegisteredToFirstName", license.LicenseInfo.RegisteredToFirstName),
                new XElement("RegisteredToLastName", license.LicenseInfo.RegisteredToLastName),
                new XElement("RegisteredToEmail", license.LicenseInfo.RegisteredToEmail)).Save(fileName);
        }

        /// <summary>
        /// Writes the licence's status and reason under HKCU\Software\vendor\product\Registration.
        /// </summary>
        public void SaveLicenseToRegistry(string vendorName, string productName, ProductLicense license)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath(vendorName, productName)))
            {
                key.SetValue("Status", license.Status.ToString());
                key.SetValue("StatusReason", license.StatusReason ?? "");
            }
        }

        /// <summary>
        /// Activation needs the licence server, so the code is refused as Invalid; the licence
        /// keeps the details that were entered.
        /// </summary>
        public ProductLicense ActivateProduct(string binding, string registrationCode, string firstName, string lastName, string email)
        {
            ProductLicense license = new ProductLicense(LicenseStatus.Invalid, "The registration code could not be activated: the licence server is not available.");
            license.LicenseInfo.RegistrationCode = registrationCode;
            license.LicenseInfo.RegisteredToFirstName = firstName;
            license.LicenseInfo.RegisteredToLastName = lastName;
            license.LicenseInfo.RegisteredToEmail = email;
            return license;
        }

        /// <summary>
        /// Would report the registration and version to the licence server; there is none, so
        /// nothing is sent.
        /// </summary>
        public void CheckIn(string registrationCode, string machineHash, string firstName, string lastName, string email, DateTime checkInTime, string version)
        {
        }

        /// <summary>
        /// The update server cannot be had, so no update is ever available.
        /// </summary>
        public static bool isUpdateAvailable(string version)
        {
            return false;
        }

        /// <summary>
        /// No update server: the details are empty, which callers read as no update.
        /// </summary>
        public static UpdateInfo getUpdateDetails()
        {
            return new UpdateInfo();
        }

        private static string registryPath(string vendorName, string productName)
        {
            return "Software\\" + vendorName + "\\" + productName + "\\Registration";
        }
    }

    /// <summary>
    /// The update client's own entry point, with the same answer: no update.
    /// </summary>
    public static class ProductUpdateManager
    {
        public static UpdateInfo getUpdateDetails()
        {
            return new UpdateInfo();
        }
    }

    public static class Helpers
    {
        /// <summary>
        /// The text of the calling assembly's embedded resource of that name, or null when the
        /// assembly has no such resource.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetResourceString(string name)
        {
            using (Stream stream = Assembly.GetCallingAssembly().GetManifestResourceStream(name))
            {
                if (stream == null)
                {
                    return null;
                }
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
