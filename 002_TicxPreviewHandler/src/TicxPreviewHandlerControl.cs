using System;
using System.Drawing;
using System.IO.Compression;
using System.Windows.Forms;
using SharpShell.SharpPreviewHandler;

namespace TicxPreviewHandler
{
    /// <summary>
    /// The TicxPreviewHandlerControl is the actual control that
    /// is run when the preview is requested. When the FileSystem
    /// requests the preview, a picture is loaded from the selected file.
    /// </summary>
    public partial class TicxPreviewHandlerControl : SharpShell.SharpPreviewHandler.PreviewHandlerControl
    {
        public TicxPreviewHandlerControl()
        {
            InitializeComponent();
            this.Dock = DockStyle.Fill;

            this.SizeChanged += new EventHandler(TicxPreviewHandlerControl_SizeChanged);
        }

        private void TicxPreviewHandlerControl_SizeChanged(object sender, EventArgs e)
        {
            // The panel follows the control's size, so the zoomed picture rescales when the pane
            // is resized.
            panelImages.Height = base.Height;
            panelImages.Width = base.Width;
        }

        public void DoPreview(string selectedFilePath)
        {
            // Errors such as a missing file or one that is not a zip archive are swallowed here.
            try
            {
                // Create a new image.
                System.Drawing.Image createImage = new Bitmap(1024, 1024);

                // If no entry matches, the blank bitmap created above is shown.
                using (ZipArchive archive = ZipFile.Open(selectedFilePath, ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // Only the entry's file name is compared, ignoring case, so preview.bmp in
                        // any folder matches; if several match, the last one decides the picture.
                        if (entry.Name.ToLower() == "preview.bmp")
                        {
                            try
                            {
                                // The picture it replaces is released first.
                                createImage.Dispose();
                                // Copied so the picture is decoded now and outlives the archive's stream.
                                using (System.IO.Stream stream = entry.Open())
                                using (Bitmap decoded = new Bitmap(stream))
                                {
                                    createImage = new Bitmap(decoded);
                                }
                            }
                            catch
                            {
                                // A matching entry that cannot be decoded as a bitmap gives a
                                // white 1024 by 1024 placeholder with a note in the top-left
                                // corner.
                                createImage = new Bitmap(1024, 1024);
                                using (Graphics g = Graphics.FromImage(createImage))
                                using (SolidBrush white = new SolidBrush(Color.White))
                                using (SolidBrush black = new SolidBrush(Color.Black))
                                using (Font font = new Font("Arial", 9, FontStyle.Regular))
                                {
                                    g.FillRectangle(white, new Rectangle(0, 0, 1024, 1024));
                                    g.DrawString("No preview.bmp Image", font, black, 0, 0);
                                }
                            }
                        }
                    }
                }

                this.BackColor = Color.White;
                this.DoubleBuffered = true;
                
                {

                    PictureBox newPictureBox = new PictureBox();
                    newPictureBox.Location = new System.Drawing.Point(0, 0);
                    newPictureBox.Image = createImage;
                    newPictureBox.Width = panelImages.Width;
                    newPictureBox.Height = panelImages.Height;
                    // The panel's background image is what appears; its Zoom layout fits the
                    // picture to the pane while keeping its proportions. The picture of an
                    // earlier preview is released once replaced.
                    System.Drawing.Image earlier = panelImages.BackgroundImage;
                    panelImages.BackgroundImage = createImage;
                    earlier?.Dispose();
                }
                
            }
            catch
            {
                // we couldn't preview the file
            }
        }

        /// <summary>
        /// Left empty, so the background colour passed by the host is ignored.
        /// </summary>
        protected override void SetVisualsBackgroundColor(Color color)
        {
        }
    }
}
