// Stand-in for the Windows API Code Pack (Microsoft.WindowsAPICodePack.Shell, .Shell.PropertySystem
// and .Dialogs), which no registry here serves. Its dialog is the Vista+ common file dialog; here
// a Windows Forms folder browser picks the folder. Only the members that TicketPrinter uses.
using System;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Shell
{
    /// <summary>
    /// An item of the shell's namespace, named by its path.
    /// </summary>
    public class ShellObject
    {
        public ShellObject(string parsingName)
        {
            ParsingName = parsingName;
        }

        public string ParsingName { get; private set; }
    }

    /// <summary>
    /// A shell item that holds others: a folder.
    /// </summary>
    public class ShellContainer : ShellObject
    {
        public ShellContainer(string parsingName) : base(parsingName)
        {
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    /// <summary>
    /// The shell's property keys. TicketPrinter imports this namespace but uses none of them.
    /// </summary>
    public static class SystemProperties
    {
    }
}

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    /// <summary>
    /// How a common file dialog was closed.
    /// </summary>
    public enum CommonFileDialogResult
    {
        None,
        Ok,
        Cancel
    }

    /// <summary>
    /// The settings shared by the common file dialogs.
    /// </summary>
    public abstract class CommonFileDialog
    {
        /// <summary>
        /// The common file dialogs need Windows Vista (NT 6.0) or later.
        /// </summary>
        public static bool IsPlatformSupported
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string DefaultFileName { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureReadOnly { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
    }

    /// <summary>
    /// Picks a folder with a Windows Forms folder browser showing Title and starting in
    /// InitialDirectory; only existing folders can be picked, so the path always exists.
    /// </summary>
    public class CommonOpenFileDialog : CommonFileDialog
    {
        private string selectedPath;

        public bool Multiselect { get; set; }

        public CommonFileDialogResult ShowDialog()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = Title;
                dialog.SelectedPath = InitialDirectory;
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return CommonFileDialogResult.Cancel;
                }
                selectedPath = dialog.SelectedPath;
                return CommonFileDialogResult.Ok;
            }
        }

        /// <summary>
        /// The picked folder as a shell container.
        /// </summary>
        public ShellObject FileAsShellObject
        {
            get { return new ShellContainer(selectedPath); }
        }
    }
}
