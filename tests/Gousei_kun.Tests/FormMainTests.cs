/*
 * Drives a shown FormMain through its private controls and fields, reached by reflection, to check
 * loading, colour picking, combining and saving of images. Each test gets a fresh form and a fresh
 * random temp folder from the constructor, and Dispose closes the form and deletes the folder.
 * Test images are written into that folder by MakeImage, MakeFilled or MakePaletteBmp. They are
 * then fed in either by Drop, which raises the protected drag events directly, or by
 * ClickWithDialog, which types the path into the modal file dialog from a timer. Paint renders a
 * picture box's OnPaint into a bitmap so drawn pixels can be read back.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// Mono の Windows Forms は二つのスレッドのフォームを同時に扱えない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Gousei_kun.Tests {
    /// <summary>
    /// 表示した FormMain をそのコントロール越しに操作する
    /// </summary>
    public class FormMainTests : IDisposable {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own form, shown in the
        /// constructor and closed in Dispose.
        /// </summary>
        private readonly FormMain form = new FormMain();
        /// <summary>
        /// A random name under the temp path, so runs never share files; created in the constructor
        /// and removed recursively in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private static readonly Color Blue = Color.FromArgb(255, 0, 0, 255);
        private static readonly Color Green = Color.FromArgb(255, 0, 255, 0);
        /// <summary>
        /// Same RGB as Green but alpha 128; the combine test expects only pixels equal to the
        /// picked colour, alpha included, to let the background through.
        /// </summary>
        private static readonly Color HalfGreen = Color.FromArgb(128, 0, 255, 0);
        private static readonly Color Red = Color.FromArgb(255, 255, 0, 0);

        public FormMainTests() {
            // Created first because every Make* helper writes its files here.
            Directory.CreateDirectory(dir);
            // Mono のダイアログは無いフォルダ（~/Desktop）から始まると入力したパスを拒むので、一時フォルダから始める
            Get<FileDialog>("openFileDialog1").InitialDirectory = dir;
            Get<FileDialog>("saveFileDialog1").InitialDirectory = dir;
            // Showing gives the controls real sizes and handles; the scaling asserts read
            // PictureBox widths, and ClickWithDialog looks for the dialog in Application.OpenForms
            // beside this form.
            form.Show();
        }

        public void Dispose() {
            form.Close();
            Directory.Delete(dir, true);
        }

        private T Get<T>(string name) {
            // Reads a private instance field of FormMain by name; a misspelt name makes GetField
            // return null so the call throws, and a wrong T throws InvalidCastException.
            return (T)typeof(FormMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Raise(Control control, string method, EventArgs e) {
            // Looks up a protected On* method on Control and invokes it virtually, so PictureBox
            // overrides and the form's attached handlers run without real mouse or drag input.
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// 画素を並べた画像ファイルを作る（行ごとに左から）
        /// </summary>
        private string MakeImage(string name, int width, params Color[] pixels) {
            string path = Path.Combine(dir, name);
            // Pixels fill rows left to right: 8 pixels at width 2 give a 2x4 image, with pixel 5
            // landing at (5 % 2, 5 / 2) = (1, 2).
            using (Bitmap bmp = new Bitmap(width, pixels.Length / width, PixelFormat.Format32bppArgb)) {
                for (int i = 0; i < pixels.Length; i++) {
                    bmp.SetPixel(i % width, i / width, pixels[i]);
                }
                // PNG keeps the alpha channel, which HalfGreen depends on.
                bmp.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private string MakeFilled(string name, int width, int height, Color col) {
            return MakeImage(name, width, Enumerable.Repeat(col, width * height).ToArray());
        }

        /// <summary>
        /// パレット付き BMP ファイルを作る（1bit か 8bit、行ごとに左から）
        /// </summary>
        private string MakePaletteBmp(string name, int bits, Color[] palette, int width, int[] indexes) {
            string path = Path.Combine(dir, name);
            int height = indexes.Length / width;
            // Each BMP row is padded to a multiple of 4 bytes: 16 pixels at 1 bit give (16 + 31) /
            // 32 * 4 = 4 bytes, and 3 pixels at 8 bits give (24 + 31) / 32 * 4 = 4 bytes.
            int stride = (width * bits + 31) / 32 * 4;
            // Pixel data starts after the 14-byte file header, the 40-byte info header and 4 bytes
            // per palette entry; for two colours that is 62.
            int offset = 14 + 40 + 4 * palette.Length;
            using (BinaryWriter w = new BinaryWriter(File.Create(path))) {
                // File header: 'BM', total file size, a reserved zero, then the pixel data offset.
                w.Write((byte)'B'); w.Write((byte)'M'); w.Write(offset + stride * height); w.Write(0); w.Write(offset);
                // Info header: its own size 40, width, a positive height meaning rows are stored
                // bottom-up, one plane, then bits per pixel.
                w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)bits);
                // No compression, pixel data size, horizontal and vertical pixels per metre,
                // palette length as colours used, and zero important colours.
                w.Write(0); w.Write(stride * height); w.Write(2835); w.Write(2835); w.Write(palette.Length); w.Write(0);
                foreach (Color c in palette) {
                    // Palette entries are stored blue, green, red, then a zero byte.
                    w.Write(new byte[] { c.B, c.G, c.R, 0 });
                }
                // 行は下から、1bit は先頭の画素が上位ビット
                for (int y = height - 1; y >= 0; y--) {
                    byte[] row = new byte[stride];
                    for (int x = 0; x < width; x++) {
                        int index = indexes[y * width + x];
                        if (bits == 1) {
                            // Example: x = 9 sits in byte 9 / 8 = 1 at bit 7 - 1 = 6, so index 1
                            // there sets 0x40.
                            row[x / 8] |= (byte)(index << (7 - x % 8));
                        } else {
                            // At 8 bits each pixel is one byte holding its palette index; padding
                            // bytes past the width stay zero.
                            row[x] = (byte)index;
                        }
                    }
                    w.Write(row);
                }
            }
            return path;
        }

        /// <summary>
        /// ボタンを押し、開いたファイルダイアログにパスを入れて確定する
        /// </summary>
        private void ClickWithDialog(string button, string path) {
            // The file dialog is modal, so PerformClick below blocks; a Windows Forms timer still
            // ticks inside the dialog's message loop and fills it in.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => {
                // Polls every 100 ms until a form other than the main one is open, taken to be the
                // dialog.
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (dialog == null) {
                    return;
                }
                // Stopped before filling in, so the dialog is filled only once.
                timer.Stop();
                // The path goes into the first drop-down combo box, and clicking Open or Save
                // closes the dialog so PerformClick can return.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
            };
            timer.Start();
            Get<Button>(button).PerformClick();
            // Reached only after the dialog has closed and the button's handler has finished.
            timer.Dispose();
        }

        private DragEventArgs DragArgs(string[] files) {
            // The data holds the paths in FileDrop format, and Effect starts at None, so a handler
            // must set it to accept the drag.
            return new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.None);
        }

        private void Drop(string box, params string[] files) {
            PictureBox pbox = Get<PictureBox>(box);
            // DragEnter comes before DragDrop as in a real drag, each with its own fresh args.
            Raise(pbox, "OnDragEnter", DragArgs(files));
            Raise(pbox, "OnDragDrop", DragArgs(files));
        }

        /// <summary>
        /// 画像の画素 (x, y) をキャラクターピクチャ上でクリック
        /// </summary>
        private void ClickChar(int x, int y, int width, int height) {
            PictureBox pbox = Get<PictureBox>("pictureBoxFront");
            // Assumes the image is drawn from the top-left, scaled by the smaller ratio; for a 2x4
            // image in a 200x200 box rat is 50, so pixel (1, 2) becomes (50, 100).
            double rat = Math.Min((double)pbox.Width / width, (double)pbox.Height / height);
            Raise(pbox, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)(x * rat), (int)(y * rat), 0));
        }

        /// <summary>
        /// ピクチャの Paint をビットマップに描かせる
        /// </summary>
        private Bitmap Paint(string box) {
            PictureBox pbox = Get<PictureBox>(box);
            // Sized to the box; the caller owns the bitmap and disposes it.
            Bitmap bmp = new Bitmap(pbox.Width, pbox.Height);
            using (Graphics gs = Graphics.FromImage(bmp)) {
                // ClientRectangle as the clip lets the handler paint the whole box, including
                // background outside the image.
                Raise(pbox, "OnPaint", new PaintEventArgs(gs, pbox.ClientRectangle));
            }
            return bmp;
        }

        private bool Enabled(string button) {
            return Get<Button>(button).Enabled;
        }

        [Fact]
        public void StartShowsWindowWithOnlyBrowseEnabled() {
            // Title and button states before anything is loaded.
            Assert.Equal("合成くん", form.Text);
            Assert.True(Enabled("buttonBack"));
            Assert.True(Enabled("buttonFront"));
            Assert.False(Enabled("buttonCombine"));
            Assert.False(Enabled("buttonSave"));
            Assert.False(Enabled("buttonBackColor"));
        }

        [Fact]
        public void BrowseLoadsBothImagesAndDrawsThemScaled() {
            // The back image alone enables colour picking but not Combine, which also needs the
            // character.
            ClickWithDialog("buttonBack", MakeFilled("back.png", 40, 20, Red));
            Assert.Equal("back.png", Get<TextBox>("textBackImage").Text);
            Assert.True(Enabled("buttonBackColor"));
            Assert.False(Enabled("buttonCombine"));
            // 幅で縮尺が決まり、高さは幅の半分だけ描かれる
            int w = Get<PictureBox>("pictureBoxBack").Width;
            using (Bitmap shown = Paint("pictureBoxBack")) {
                // A 40x20 image scaled to width w is w/2 high, so (w/2, w/4) is inside it and
                // (w/2, w/2 + 10) lies below it in the box background.
                Assert.Equal(Red.ToArgb(), shown.GetPixel(w / 2, w / 4).ToArgb());
                Assert.Equal(Get<PictureBox>("pictureBoxBack").BackColor.ToArgb(), shown.GetPixel(w / 2, w / 2 + 10).ToArgb());
            }

            ClickWithDialog("buttonFront", MakeFilled("chara.png", 4, 4, Green));
            Assert.Equal("chara.png", Get<TextBox>("textBoxFront").Text);
            Assert.True(Enabled("buttonCombine"));
            using (Bitmap shown = Paint("pictureBoxFront")) {
                Assert.Equal(Green.ToArgb(), shown.GetPixel(w / 2, w / 2).ToArgb());
            }
        }

        [Fact]
        public void DropLoadsLastFileAndIsRefusedWhilePicking() {
            string back1 = MakeFilled("b1.png", 2, 2, Red), back2 = MakeFilled("b2.png", 2, 2, Blue);
            // Two files dropped at once; the later one, b2, is what gets loaded.
            Drop("pictureBoxBack", back1, back2);
            Drop("pictureBoxFront", MakeFilled("c.png", 2, 2, Green));
            // PathToFileName は '\' で区切るので、Linux ではパス全体が表示される
            Assert.Equal(back2, Get<TextBox>("textBackImage").Text);
            // Blue confirms the pixels come from b2, not b1.
            Assert.Equal(Blue.ToArgb(), Get<Bitmap>("BackImage").GetPixel(0, 0).ToArgb());
            Assert.True(Enabled("buttonCombine"));

            // Starts picking; while it is on, the back box must refuse drops.
            Get<Button>("buttonBackColor").PerformClick();
            DragEventArgs enter = DragArgs(new[] { back1 });
            Raise(Get<PictureBox>("pictureBoxBack"), "OnDragEnter", enter);
            // DragEnter leaves Effect at None, and a drop anyway still keeps b2.
            Assert.Equal(DragDropEffects.None, enter.Effect);
            Drop("pictureBoxBack", back1);
            Assert.Equal(back2, Get<TextBox>("textBackImage").Text);
        }

        [Fact]
        public void PickTakesClickedPixelAndEndsPicking() {
            Drop("pictureBoxBack", MakeFilled("b.png", 2, 2, Blue));
            // 縦長なので高さで縮尺が決まる
            Drop("pictureBoxFront", MakeImage("c.png", 2, Red, Red, Red, Red, Red, Green, Red, Red));
            Button pick = Get<Button>("buttonBackColor");

            pick.PerformClick();
            Assert.Equal("中断", pick.Text);
            Assert.False(Enabled("buttonBack") || Enabled("buttonFront") || Enabled("buttonCombine") || Enabled("buttonSave"));
            // 描かれた画像より右のクリックは無視され、受付は続く
            PictureBox front = Get<PictureBox>("pictureBoxFront");
            // A 2x4 image fitted to a box H high is drawn H/2 wide, so x = Width - 2 falls past
            // it.
            Raise(front, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, front.Width - 2, 5, 0));
            Assert.Equal("中断", pick.Text);

            // Clicks pixel (1, 2), the only Green one; picking ends and Combine is enabled again.
            ClickChar(1, 2, 2, 4);
            Assert.Equal("背景色", pick.Text);
            Assert.True(Enabled("buttonCombine"));
            using (Bitmap swatch = Paint("pictureBoxBackColor")) {
                // The swatch box paints the picked colour.
                Assert.Equal(Green.ToArgb(), swatch.GetPixel(5, 5).ToArgb());
            }

            // 中断は色を変えずに受付を終える
            pick.PerformClick();
            pick.PerformClick();
            Assert.Equal("背景色", pick.Text);
            Assert.Equal(Green.ToArgb(), Get<Color>("SelBackColor").ToArgb());
        }

        [Fact]
        public void CombineCentresCharacterAndLetsPickedColourThrough() {
            // 6x4 background with a 2x2 character: centring puts its top-left at ((6 - 2) / 2, (4
            // - 2) / 2) = (2, 1).
            Drop("pictureBoxBack", MakeFilled("b.png", 6, 4, Blue));
            // 左上は半透明の緑、右上は同じ緑の不透明
            Drop("pictureBoxFront", MakeImage("c.png", 2, HalfGreen, Green, Red, HalfGreen));
            Get<Button>("buttonBackColor").PerformClick();
            // Picks HalfGreen at (0, 0), so pixels equal to it should show the background.
            ClickChar(0, 0, 2, 2);
            Get<Button>("buttonCombine").PerformClick();

            Bitmap combi = Get<Bitmap>("CombiImage");
            Assert.Equal(new Size(6, 4), combi.Size);
            // Character (0,0) HalfGreen gives Blue, (1,0) Green stays Green, (0,1) Red stays Red,
            // (1,1) HalfGreen gives Blue.
            Assert.Equal(Blue.ToArgb(), combi.GetPixel(2, 1).ToArgb());
            Assert.Equal(Green.ToArgb(), combi.GetPixel(3, 1).ToArgb());
            Assert.Equal(Red.ToArgb(), combi.GetPixel(2, 2).ToArgb());
            Assert.Equal(Blue.ToArgb(), combi.GetPixel(3, 2).ToArgb());
            // (1, 1) lies outside the character and keeps the background.
            Assert.Equal(Blue.ToArgb(), combi.GetPixel(1, 1).ToArgb());
            Assert.True(Enabled("buttonSave"));
            // 背景ピクチャには合成結果が描かれる
            int cell = Get<PictureBox>("pictureBoxBack").Width / 6;
            using (Bitmap shown = Paint("pictureBoxBack")) {
                // 拡大描画はなめらかに補間されるので、画素の中央で緑が勝つことを見る
                Assert.True(shown.GetPixel(cell * 7 / 2, cell * 3 / 2).G > 200);
            }

            // 背景より大きいキャラクターは中央が切り取られる
            Drop("pictureBoxFront", MakeImage("big.png", 4,
                Blue, Blue, Blue, Blue,
                Blue, Red, Green, Blue,
                Blue, Green, Red, Blue,
                Blue, Blue, Blue, Blue));
            // Loading a new character clears the result, so Save stays off until Combine runs
            // again.
            Assert.False(Enabled("buttonSave"));
            // 4x4 character on a 2x2 background: the offset is (2 - 4) / 2 = -1, so character
            // pixels (1,1) to (2,2) are kept.
            Drop("pictureBoxBack", MakeFilled("small.png", 2, 2, Blue));
            Get<Button>("buttonCombine").PerformClick();
            combi = Get<Bitmap>("CombiImage");
            // Combined (x, y) comes from character (x + 1, y + 1): Red, Green, Red.
            Assert.Equal(Red.ToArgb(), combi.GetPixel(0, 0).ToArgb());
            Assert.Equal(Green.ToArgb(), combi.GetPixel(1, 0).ToArgb());
            Assert.Equal(Red.ToArgb(), combi.GetPixel(1, 1).ToArgb());
        }

        [Fact]
        public void SaveChoosesFormatByExtensionWhateverItsCase() {
            Drop("pictureBoxBack", MakeFilled("b.png", 4, 4, Blue));
            Drop("pictureBoxFront", MakeFilled("c.png", 2, 2, Red));
            // 4x4 Blue background with the 2x2 Red character centred at (1, 1).
            Get<Button>("buttonCombine").PerformClick();

            string png = Path.Combine(dir, "OUT.PNG"), other = Path.Combine(dir, "out.dat");
            // An upper-case .PNG must still give PNG; another extension, here .dat, is saved as
            // BMP.
            ClickWithDialog("buttonSave", png);
            ClickWithDialog("buttonSave", other);
            // The format is checked by the file's leading magic bytes, not by its name.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(png).Take(4));
            Assert.Equal(new byte[] { (byte)'B', (byte)'M' }, File.ReadAllBytes(other).Take(2));
            using (Bitmap saved = new Bitmap(png)) {
                // (1, 1) is the character's first pixel; (0, 0) is background outside it.
                Assert.Equal(Red.ToArgb(), saved.GetPixel(1, 1).ToArgb());
                Assert.Equal(Blue.ToArgb(), saved.GetPixel(0, 0).ToArgb());
            }
        }

        [Fact]
        public void PaletteBmpsLoadAsArgbWithTheirColours() {
            // 16x4 の白地、左端に幅3の黒い帯、2行目だけ x = 9 も黒
            int[] bar = Enumerable.Range(0, 64).Select(i => i % 16 < 3 || i == 25 ? 1 : 0).ToArray();
            Color[] mono = { Color.White, Color.Black };
            Color[] six = { Red, Green, Blue, Color.Yellow, Color.Cyan, Color.Magenta };
            int[] sixIndexes = { 0, 1, 2, 3, 4, 5 };
            var cases = new[] {
                new { Path = MakePaletteBmp("bar.bmp", 1, mono, 16, bar), Palette = mono, Indexes = bar, Width = 16 },
                new { Path = MakePaletteBmp("six.bmp", 8, six, 3, sixIndexes), Palette = six, Indexes = sixIndexes, Width = 3 },
            };
            foreach (var c in cases) {
                // Each case reloads BackImage; 1-bit and 8-bit indexed files must both come out as
                // 32bpp ARGB.
                Drop("pictureBoxBack", c.Path);
                Bitmap loaded = Get<Bitmap>("BackImage");
                Assert.Equal(PixelFormat.Format32bppArgb, loaded.PixelFormat);
                for (int i = 0; i < c.Indexes.Length; i++) {
                    // Each pixel must equal the palette colour its index names, which also checks
                    // row order and bit placement.
                    Assert.Equal(c.Palette[c.Indexes[i]].ToArgb(), loaded.GetPixel(i % c.Width, i / c.Width).ToArgb());
                }
            }
        }
    }
}
