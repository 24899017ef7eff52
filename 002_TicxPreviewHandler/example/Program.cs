using System;
using System.Drawing;
using System.Windows.Forms;

namespace PreviewExample
{
    /// <summary>
    /// Does the shell's part for one file: hands the .ticx path to the preview handler and shows
    /// the control it returns in a window.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            TicxPreviewHandler.TicxPreviewHandler handler = new TicxPreviewHandler.TicxPreviewHandler();
            handler.Initialize(args[0]);
            Form form = new Form();
            form.Text = args[0];
            form.ClientSize = new Size(480, 360);
            form.Controls.Add(handler.ShowPreview(SystemColors.Window));
            Application.Run(form);
        }
    }
}
