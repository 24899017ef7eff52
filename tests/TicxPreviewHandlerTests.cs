/*
 * Exercises the preview handler as the shell would: each test writes a one-entry .ticx zip into
 * its own temporary folder, passes the path to Initialize, calls ShowPreview with a white
 * background and checks the image on the returned control's first child. xUnit makes a new
 * instance per test, so the constructor and Dispose give each test a fresh folder and delete it
 * afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The preview handler as the shell drives it: the path handed over, then the control asked for.
    /// </summary>
    public class TicxPreviewHandlerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "TicxPreviewHandlerTests_" + Guid.NewGuid().ToString("N"));

        public TicxPreviewHandlerTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static Image previewOf(string path)
        {
            TicxPreviewHandler.TicxPreviewHandler handler = new TicxPreviewHandler.TicxPreviewHandler();
            handler.Initialize(path);
            Control control = handler.ShowPreview(Color.White);
            // A missing or non-zip file is expected to leave this image null rather than throw.
            return control.Controls[0].BackgroundImage;
        }

        private string zipWith(string entryName, byte[] data)
        {
            string path = Path.Combine(folder, Path.GetRandomFileName() + ".ticx");
            // The entry stream closes before the archive, so its bytes are in the zip before the
            // path is returned.
            using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (Stream stream = archive.CreateEntry(entryName).Open())
            {
                stream.Write(data, 0, data.Length);
            }
            return path;
        }

        [Fact]
        public void ShowsPreviewBitmapFromAnyFolderAndLetterCase()
        {
            Bitmap picture = new Bitmap(4, 3);
            picture.SetPixel(0, 0, Color.Red);
            picture.SetPixel(3, 2, Color.Blue);
            MemoryStream data = new MemoryStream();
            picture.Save(data, System.Drawing.Imaging.ImageFormat.Bmp);

            // The subfolder and mixed-case name check that the entry is found regardless of its
            // folder or letter case.
            Bitmap shown = (Bitmap)previewOf(zipWith("pictures/Preview.BMP", data.ToArray()));

            Assert.Equal(new Size(4, 3), shown.Size);
            Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), shown.GetPixel(3, 2).ToArgb());
        }

        [Fact]
        public void EntryThatIsNoBitmapGivesWhitePlaceholderWithNote()
        {
            Bitmap shown = (Bitmap)previewOf(zipWith("preview.bmp", new byte[] { 1, 2, 3 }));

            Assert.Equal(new Size(1024, 1024), shown.Size);
            // Pixel 1000,1000 lies far from the note, so it shows the white fill.
            Assert.Equal(Color.White.ToArgb(), shown.GetPixel(1000, 1000).ToArgb());
            bool noteDrawn = false;
            // Any non-white pixel in the 120 by 14 corner at the top left counts as the drawn
            // note.
            for (int x = 0; x < 120 && !noteDrawn; x++)
            {
                for (int y = 0; y < 14 && !noteDrawn; y++)
                {
                    noteDrawn = shown.GetPixel(x, y).ToArgb() != Color.White.ToArgb();
                }
            }
            Assert.True(noteDrawn);
        }

        [Fact]
        public void MissingFileOrNoZipShowsNothing()
        {
            string notZip = Path.Combine(folder, "notzip.ticx");
            File.WriteAllText(notZip, "not a zip archive");

            Assert.Null(previewOf(Path.Combine(folder, "missing.ticx")));
            Assert.Null(previewOf(notZip));
        }
    }
}
