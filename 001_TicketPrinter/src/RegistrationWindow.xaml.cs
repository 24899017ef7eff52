/*
 * Manages the product license from a WPF window. On construction, init reads a license file from a
 * per-user folder under local application data and picks one of two grids to show: the registered
 * details or the new-registration form. Activation passes the typed code and name through the
 * ProductLicenseManager and, on success, stores the result both as that file and in the current
 * user's registry. Import and backup copy license files through Windows Forms file dialogs. The
 * shared _licenseManager field is set only by init, and the file and registry loaders retry up to
 * ten times with half-second pauses on the calling thread.
 */
using Registration;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;
using System.Threading;

namespace TicketPrinter
{
    /// <summary>
    /// Interaction logic for RegistrationWindow.xaml
    /// </summary>
    public partial class RegistrationWindow : Window
    {
        /// <summary>
        /// Assigned by init in the constructor. activate, importExsistingLicense and
        /// exportExsistingLicense call it, so they rely on init having already run.
        /// </summary>
        private ProductLicenseManager _licenseManager;
        private List<string> activationBindings;
        /// <summary>
        /// Folder for the license file. init, activate, import and export all combine this same
        /// path with the file name, so changing it moves where every one of them reads and writes.
        /// </summary>
        string systemLocation = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SYSALIX_TicketMaker");
        /// <summary>
        /// The grid shown depends only on init's result. A Valid or Trial license shows the
        /// details; every other outcome, including a missing file, shows the form.
        /// </summary>
        public RegistrationWindow()
        {
            InitializeComponent();
            if (init())
            {
                showRegisteredInfo();
            }
            else
            {
                showNewRegistration();
            }
        }
        /// <summary>
        /// Grids are swapped by setting both Visibility and IsEnabled, so the hidden grid's
        /// controls also stop taking input. showRegisteredInfo is the exact mirror.
        /// </summary>
        private void showNewRegistration()
        {
            NewRegistrationGrid.Visibility = Visibility.Visible;
            NewRegistrationGrid.IsEnabled = true;
            RegisteredInfoGrid.Visibility = Visibility.Hidden;
            RegisteredInfoGrid.IsEnabled = false;
        }

        private void showRegisteredInfo()
        {
            NewRegistrationGrid.Visibility = Visibility.Hidden;
            NewRegistrationGrid.IsEnabled = false;
            RegisteredInfoGrid.Visibility = Visibility.Visible;
            RegisteredInfoGrid.IsEnabled = true;
        }

        private void voidRegistration()
        {
            showNewRegistration();

        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

            // Anything other than a Yes answer leaves the view unchanged.
            if (System.Windows.MessageBox.Show("This will void your current registration! Are you sure you want to Continue?", "Warning!", System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                voidRegistration();
            }
        }

        private void RegisterButton_Click(object sender, RoutedEventArgs e)
        {
            // Settings change only when activate returns true, which happens for Valid and Trial
            // results. Save persists the cleared ShowRegistrationOnStartup flag beyond this
            // session.
            if (activate())
            {
                Properties.Settings.Default.ShowRegistrationOnStartup = false;
                Properties.Settings.Default.Save();
                showRegisteredInfo();
            }
        }

        /// <summary>
        /// Create a new instance of the license manager with information
        /// about your product.
        /// </summary>
        protected ProductLicenseManager InitializeLicenseManager()
        {
            // The public key comes from an embedded resource looked up by name.
            // LoadLicenceFromFile and LoadLicenceFromRegistry build their own managers from the
            // same resource name, so a rename must be made in all three places.
            return new ProductLicenseManager(Helpers.GetResourceString("TicketPrinter.RSAKeys.PublicKey.xml"));
        }

        /// <summary>
        /// Fill in the registration information so the user can see it on the
        /// registration form.
        /// </summary>
        /// <param name="l"></param>
        private void populateRegistrationDetails(ProductLicense l)
        {
            // Any exception while filling the labels is swallowed. Labels set before the failure
            // keep their new text and later ones keep their old text.
            try
            {
                RegEmail.Content = l.LicenseInfo.RegisteredToEmail;
                RegFirstName.Content = l.LicenseInfo.RegisteredToFirstName;
                RegLastName.Content = l.LicenseInfo.RegisteredToLastName;
                RegType.Content = l.LicenseInfo.RegistrationCode;
                string s = "";
                // Trial text appears only when TrialDays is positive. For example, 30 total and 12
                // left gives "30 Trial , 12 Days Remaining". Otherwise the details label is
                // cleared.
                if (l.TrialDays > 0)
                {
                    s = l.TrialDays + " Trial , " + l.TrialDaysLeft + " Days Remaining";
                }
                else
                {
                    s = "";
                }
                RegDetails.Content = s;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Tries to load the license from the license file and shows its status.
        /// </summary>
        private bool init()
        {
            // Must come first, because the manager stored here is used later by activate, import
            // and export.
            _licenseManager = InitializeLicenseManager();
            string systemLoc = systemLocation;
            bool registered = false;
            if (File.Exists(Path.Combine(systemLoc, "TicketMaker.lic")))
            {
                int ctr = 0;
                int max = 10;
                bool isDone = false;
                // Runs at most ten passes. Using & on two bools gives the same result as && here.
                while (ctr < max & !isDone)
                {
                    ctr++;

                    ProductLicense l = _licenseManager.LoadLicenseFromFile(Path.Combine(systemLoc, "TicketMaker.lic"));
                    // Valid, Trial, TrialExpired and Invalid each end the loop, but only Valid and
                    // Trial make the method return true.
                    switch (l.Status)
                    {
                        case LicenseStatus.Valid:
                            lblMessage.Content = string.Format("This copy of TicketMaker has been registered.");
                            lblerror.Content = "";
                            this.populateRegistrationDetails(l);
                            registered = true;
                            isDone = true;
                            break;
                        case LicenseStatus.Trial:
                            lblMessage.Content = string.Format("This copy of TicketMaker has been registered as a trial. ", _licenseManager.ProductName);
                            lblerror.Content = (l.StatusReason);
                            this.populateRegistrationDetails(l);
                            registered = true;
                            isDone = true;
                            break;
                        case LicenseStatus.TrialExpired:
                            lblMessage.Content = string.Format("The trial period has expired.", _licenseManager.ProductName);
                            lblerror.Content = (l.StatusReason);
                            isDone = true;
                            break;
                        case LicenseStatus.Invalid:
                            lblMessage.Content = string.Format("The current registration is not valid for this machine.");
                            lblerror.Content = ("");
                            isDone = true;
                            break;
                        // Any other status is shown and then retried. After ten such passes the
                        // last message stays on screen and false is returned.
                        default:
                            lblMessage.Content = string.Format("TicketMaker is not registered.", _licenseManager.ProductName);
                            lblerror.Content = (l.StatusReason);
                            isDone = false;
                            break;
                    }

                    // The pause also runs after the final pass. So when the file exists, the
                    // constructor blocks the UI thread for at least half a second and up to five
                    // seconds.
                    Thread.Sleep(500);
                }
            }
            else
            {
                // A missing file skips the manager entirely and returns false with a not-found
                // message.
                lblMessage.Content = string.Format("TicketMaker is not registered.");
                lblerror.Content = ("License File Was Not Found");
            }
            return registered;
        }

        /// <summary>
        /// Tries to retrieve a license stored in a file.
        /// </summary>
        private ProductLicense LoadLicenceFromFile(string FileName)
        {
            // Builds a local manager from the same key and neither reads nor changes the
            // _licenseManager field.
            ProductLicenseManager _licenseManager;
            ProductLicense l = null;
            _licenseManager = new ProductLicenseManager(Helpers.GetResourceString("TicketPrinter.RSAKeys.PublicKey.xml"));
            string systemLoc = systemLocation;
            // A missing file gives a NotFound license without calling the manager.
            // exportExsistingLicense tests for that status to decide whether to fall back to the
            // registry.
            if (File.Exists(FileName))
            {
                int ctr = 0;
                int max = 10;
                bool isDone = false;
                while (ctr < max & !isDone)
                {
                    ctr++;
                    l = _licenseManager.LoadLicenseFromFile(FileName);
                    // Same stop rule as init: the four definite statuses end the loop. After ten
                    // indefinite results the last license is returned as it is.
                    if (l.Status == LicenseStatus.Valid || l.Status == LicenseStatus.Trial || l.Status == LicenseStatus.TrialExpired || l.Status == LicenseStatus.Invalid)
                    {
                        isDone = true;
                    }
                    else
                    {
                        isDone = false;
                    }

                    Thread.Sleep(500);
                }
            }
            else
            {
                l = new ProductLicense(LicenseStatus.NotFound, "Not Found");
            }
            return l;

        }

        private ProductLicense LoadLicenceFromRegistry(string VendorName, string ProductName)
        {
            ProductLicenseManager _licenseManager;
            ProductLicense l = null;
            _licenseManager = new ProductLicenseManager(Helpers.GetResourceString("TicketPrinter.RSAKeys.PublicKey.xml"));
            string systemLoc = systemLocation;
            RegistryKey rk = Registry.CurrentUser.OpenSubKey("Software", true);
            string RegName = VendorName + "\\" + ProductName + "\\Registration";
            // The retry loop runs only if the vendor, product and Registration subkey path exists
            // directly under the current user's root. Otherwise a NotFound license is returned
            // without calling the manager.
            RegistryKey rrk = Registry.CurrentUser.OpenSubKey(RegName);
            if (rrk != null)
            {
                int ctr = 0;
                int max = 10;
                bool isDone = false;
                while (ctr < max & !isDone)
                {
                    ctr++;
                    l = _licenseManager.LoadLicenseFromRegistry(VendorName, ProductName);
                    if (l.Status == LicenseStatus.Valid || l.Status == LicenseStatus.Trial || l.Status == LicenseStatus.TrialExpired || l.Status == LicenseStatus.Invalid)
                    {
                        isDone = true;
                    }
                    else
                    {
                        isDone = false;
                    }

                    Thread.Sleep(500);
                }
            }
            else
            {
                l = new ProductLicense(LicenseStatus.NotFound, "Not Found");
            }
            return l;

        }

        private void importExsistingLicense(string sourceFileName)
        {
            try
            {
                string licLoc = System.IO.Path.Combine(systemLocation, "TicketMaker.lic");
                string vendorName = "BrabeVo";
                string productName = "TicketMaker";

                // The loaded license is saved whatever its status. Any exception, including one
                // from the file save, silently ends the import and skips the registry write.
                ProductLicense l = LoadLicenceFromFile(sourceFileName);
                _licenseManager.SaveLicenseToFile(licLoc, l);
                _licenseManager.SaveLicenseToRegistry(vendorName, productName, l);

            }
            catch
            {

            }
        }

        private void exportExsistingLicense(string destFileName)
        {
            try
            {
                string licLoc = System.IO.Path.Combine(systemLocation, "TicketMaker.lic");
                string vendorName = "BrabeVo";
                string productName = "TicketMaker";

                // The local file is tried first, and only a NotFound result falls back to the
                // registry. If the registry read throws, the NotFound license is kept and is what
                // gets written to the destination.
                ProductLicense l = LoadLicenceFromFile(licLoc);
                if (l.Status == LicenseStatus.NotFound)
                {
                    try
                    {
                        l = LoadLicenceFromRegistry(vendorName, productName);
                    }
                    catch
                    {

                    }
                }
                _licenseManager.SaveLicenseToFile(destFileName, l);

            }
            catch
            {

            }
        }

        private bool activate()
        {
            // Becomes true only for Valid and Trial results. Every other status just updates the
            // labels and returns false.
            bool isValid = false;
            try
            {
                string licLoc = System.IO.Path.Combine(systemLocation, "TicketMaker.lic");
                string vendorName = "BrabeVo";
                string productName = "TicketMaker";

                // The wait cursor is switched back to the arrow right after ActivateProduct
                // returns, before its result is examined.
                Cursor = System.Windows.Input.Cursors.Wait;
                {

                    string binding = "activationBinding3";

                    // Sends the fixed binding name with the code, names and email exactly as
                    // typed. No trimming or checking happens here beyond the length rule that
                    // enabled the button.
                    ProductLicense l = _licenseManager.ActivateProduct(binding, txtRegistrationCode.Text, txtFirstName.Text, txtLastName.Text, txtEmail.Text);
                    Cursor = System.Windows.Input.Cursors.Arrow;
                    switch (l.Status)
                    {
                        case LicenseStatus.Valid:
                            this.lblMessage.Content = "The registration key is correct! TicketMaker is now registered.";
                            // Each save sits in its own try block. A failed file write still lets
                            // the registry write and the details display go ahead, and the method
                            // still returns true.
                            try
                            {
                                _licenseManager.SaveLicenseToFile(licLoc, l);
                            }
                            catch
                            {

                            }
                            try
                            {
                                _licenseManager.SaveLicenseToRegistry(vendorName, productName, l);
                            }
                            catch
                            {

                            }
                            populateRegistrationDetails(l);
                            isValid = true;
                            break;

                        case LicenseStatus.Trial:
                            this.lblMessage.Content = "This registration code has a trial.";
                            this.lblerror.Content = (l.StatusReason);
                            // isValid is set before saving, and these saves are not wrapped. An
                            // exception jumps to the outer catch, which only logs it, so the
                            // method still returns true without filling in the details.
                            isValid = true;

                            _licenseManager.SaveLicenseToFile(licLoc, l);
                            _licenseManager.SaveLicenseToRegistry(vendorName, productName, l);
                            populateRegistrationDetails(l);
                            break;

                        case LicenseStatus.TrialExpired:
                            this.lblMessage.Content = "The trial period has expired.";
                            this.lblerror.Content = (l.StatusReason);
                            break;

                        case LicenseStatus.InvalidInfo:
                            this.lblMessage.Content = "There was an error trying to register MoviePoster.";
                            this.lblerror.Content = (l.StatusReason);
                            break;

                        case LicenseStatus.MaxRegistrationsExceeded:
                            this.lblMessage.Content = "Maximum registrations have been exceeded.";
                            this.lblerror.Content = "";
                            break;


                        default:
                            this.lblMessage.Content = "The registration key you entered is not valid.";
                            this.lblerror.Content = "";
                            break;
                    }

                }
            }
            catch (Exception ex)
            {
                // Errors go only to the console, and no extra message is added to the window.
                System.Console.WriteLine("Error saving registration: " + ex.Message);
            }
            return isValid;

        }
        private void txtRegistrationCode_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The button is enabled only at exactly 35 characters. For example, a 34- or
            // 36-character entry disables it, so it re-evaluates on every keystroke.
            if (!String.IsNullOrEmpty(txtRegistrationCode.Text) && txtRegistrationCode.Text.Length == 35)
            {
                RegisterButton.IsEnabled = true;
            }
            else
            {
                RegisterButton.IsEnabled = false;
            }
        }

        private void ImportRegistrationButton_Click(object sender, RoutedEventArgs e)
        {
            // CheckFileExists makes the dialog accept only existing files. It starts in the user's
            // documents folder.
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.FileName = "TicketMaker.lic"; // Default file name
            dlg.Filter = "TicketMaker License File (*.lic)|*.lic"; // Filter files by extension
            dlg.CheckFileExists = true;
            dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // Show open file dialog box
           System.Windows.Forms.DialogResult result = dlg.ShowDialog();
            // Process open file dialog box results 
            if (System.Windows.Forms.DialogResult.OK == result)
            {
                // Open document 
                string filename = dlg.FileName;
                // importExsistingLicense reports no result, so the details grid is shown after any
                // OK choice. Its labels keep what init or activate last filled in.
                importExsistingLicense(filename);
                showRegisteredInfo();
            }
        }

        private void backupRegistrationButton_Click(object sender, RoutedEventArgs e)
        {
            {
                // CheckFileExists is false so a new file name can be chosen for the backup.
                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
                dlg.AddExtension = true;
                dlg.FileName = "TicketMaker.lic"; // Default file name
                dlg.CheckFileExists = false;
                dlg.Filter = "TicketMaker License File (*.lic)|*.lic"; // Filter files by extension
                dlg.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                // Show save file dialog box
                 System.Windows.Forms.DialogResult result = dlg.ShowDialog();

                // Process save file dialog box results 
                if (System.Windows.Forms.DialogResult.OK == result)
                {
                    // Save document 
                    string filename = dlg.FileName;
                    // Any failure in the export is swallowed, so the user sees no message either
                    // way.
                    exportExsistingLicense(filename);
                }
            }
        }
    }
}
