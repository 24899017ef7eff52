using System.Runtime.InteropServices;
using SharpShell.Attributes;
using SharpShell.SharpPreviewHandler;

namespace TicxPreviewHandler
{
    /// <summary>
    /// The shell's preview handler for .ticx files: shows the file's preview.bmp.
    /// </summary>
    [ComVisible(true)]
    [COMServerAssociation(AssociationType.ClassOfExtension, ".ticx")]
    public class TicxPreviewHandler : SharpPreviewHandler
    {
        /// <summary>
        /// Creates the preview control and loads the selected file into it.
        /// </summary>
        protected override PreviewHandlerControl DoPreview()
        {
            TicxPreviewHandlerControl handler = new TicxPreviewHandlerControl();
            handler.DoPreview(SelectedFilePath);
            return handler;
        }
    }
}
