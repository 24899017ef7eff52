// Stand-in for the SharpShell library, which no registry here serves. Its real host is the
// Windows shell, which loads a registered preview handler, hands it the selected file and shows
// the control it makes in the preview pane. Only the members that TicxPreviewHandler uses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SharpShell.Attributes
{
    /// <summary>
    /// Which kind of shell item a server is registered for.
    /// </summary>
    public enum AssociationType
    {
        ClassOfExtension
    }

    /// <summary>
    /// Registers a shell server for the file extensions given.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class COMServerAssociationAttribute : Attribute
    {
        public COMServerAssociationAttribute(AssociationType associationType, params string[] associations)
        {
            AssociationType = associationType;
            Associations = associations;
        }

        public AssociationType AssociationType { get; private set; }
        public string[] Associations { get; private set; }
    }
}

namespace SharpShell.SharpPreviewHandler
{
    /// <summary>
    /// The control a preview handler shows in the preview pane.
    /// </summary>
    public class PreviewHandlerControl : UserControl
    {
        /// <summary>
        /// The host calls this with the pane's background colour.
        /// </summary>
        protected virtual void SetVisualsBackgroundColor(Color color)
        {
        }

        internal void SetBackgroundColor(Color color)
        {
            SetVisualsBackgroundColor(color);
        }
    }

    /// <summary>
    /// A preview handler: the host hands it the selected file's path with Initialize, then asks
    /// for the control to show with ShowPreview.
    /// </summary>
    public abstract class SharpPreviewHandler
    {
        /// <summary>
        /// The path of the file selected in the shell.
        /// </summary>
        public string SelectedFilePath { get; private set; }

        public void Initialize(string selectedFilePath)
        {
            SelectedFilePath = selectedFilePath;
        }

        /// <summary>
        /// Makes the preview control for the selected file and gives it the pane's colour.
        /// </summary>
        public PreviewHandlerControl ShowPreview(Color background)
        {
            PreviewHandlerControl control = DoPreview();
            control.SetBackgroundColor(background);
            return control;
        }

        /// <summary>
        /// Makes the control that previews SelectedFilePath.
        /// </summary>
        protected abstract PreviewHandlerControl DoPreview();
    }
}
