/*
 * Loads a background image and a character image, lets the user pick a key colour by clicking the
 * character preview, and builds a composite in which the character is centred over the background.
 * Every character pixel that exactly matches the key colour lets the background show through. The
 * result can then be saved in a format chosen from the file extension. All state lives in the
 * image fields, the key colour and two flags: SelectingFlag marks colour-pick mode and SavableFlag
 * marks that a composite exists and is shown. Each handler that changes this state calls SetEnable
 * or UpdateControl afterwards to resync the buttons. Combining needs both images loaded, and
 * saving needs a prior combine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Gousei_kun {
    public partial class FormMain : Form {
        /// <summary>
        /// ARGB
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 4)]
        private struct ARGB {
            /// <summary>
            /// The field order B, G, R, A matches the in-memory byte order of a Format32bppArgb
            /// pixel on little-endian Windows, so a pointer into locked bitmap data can be read and
            /// written through this struct directly.
            /// </summary>
            [FieldOffset(0)] public byte B;
            [FieldOffset(1)] public byte G;
            [FieldOffset(2)] public byte R;
            [FieldOffset(3)] public byte A;
            /// <summary>
            /// Two pixels are equal only when all four channels match, alpha included, so a key
            /// colour with alpha 255 never matches a partly transparent pixel.
            /// </summary>
            public static bool operator ==(ARGB l, ARGB r) {
                if (l.A == r.A && l.R == r.R && l.G == r.G && l.B == r.B) {
                    return true;
                } else {
                    return false;
                }
            }
            public static bool operator !=(ARGB l, ARGB r) {
                if (l.A == r.A && l.R == r.R && l.G == r.G && l.B == r.B) {
                    return false;
                } else {
                    return true;
                }
            }
            /// <summary>
            /// Writes the colour's channels into the four bytes at the given pointer; the caller
            /// must point into a locked 32bpp buffer.
            /// </summary>
            public unsafe static void SetColor(ARGB *pixel, Color col) {
                pixel->A = col.A;
                pixel->R = col.R;
                pixel->G = col.G;
                pixel->B = col.B;
            }
        }
        /// <summary>
        /// 拡張子テーブル
        /// </summary>
        private struct ext_table {
            /// <summary>
            /// Lower-case extension without the dot, compared by CheckExtention against the text
            /// after the last dot of the save path.
            /// </summary>
            public string ext_str;
            public ImageFormat imgfmt;
            public ext_table(string s, ImageFormat fmt) {
                ext_str = s;
                imgfmt = fmt;
            }
        }
        /// <summary>
        /// 背景ビットマップ
        /// </summary>
        private Bitmap BackImage;
        /// <summary>
        /// 背景画像ファイル名
        /// </summary>
        private string BackFileName;
        /// <summary>
        /// 背景画像表示名
        /// </summary>
        private string BackName;
        /// <summary>
        /// キャラクタービットマップ
        /// </summary>
        private Bitmap CharImage;
        /// <summary>
        /// キャラクター画像ファイル名
        /// </summary>
        private string CharFileName;
        /// <summary>
        /// キャラクター画像表示名
        /// </summary>
        private string CharName;
        /// <summary>
        /// 合成済み画像ビットマップ
        /// </summary>
        private Bitmap CombiImage;
        /// <summary>
        /// 合成済み画像ファイル名
        /// </summary>
        private string CombiFileName;
        /// <summary>
        /// 合成画像表示名
        /// </summary>
        private string CombiName;
        /// <summary>
        /// 背景色として登録する色
        /// </summary>
        Color SelBackColor;
        /// <summary>
        /// 背景色入力受付中フラグ
        /// </summary>
        bool SelectingFlag;
        /// <summary>
        /// 保存可能済み
        /// </summary>
        bool SavableFlag;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormMain() {
            // Strings are set to empty rather than left null, so the IsNullOrEmpty checks in
            // SetEnable and the paint handlers read "nothing loaded" until a file is chosen.
            InitializeData();
            InitializeComponent();
        }
        /// <summary>
        /// 各データの初期化
        /// </summary>
        private void InitializeData() {
            BackFileName = string.Empty;
            BackName = string.Empty;
            CharFileName = string.Empty;
            CharName = string.Empty;
            CombiFileName = string.Empty;
            CombiName = string.Empty;
            // Until the user picks a colour, the combine keys on opaque white.
            SelBackColor = Color.White;
            SelectingFlag = false;
            SavableFlag = false;
        }
        /// <summary>
        /// 各コントロールの有効無効設定
        /// </summary>
        private void SetEnable() {
            textBackImage.Enabled = false;
            textBoxFront.Enabled = false;
            // While a key colour is being picked, loading new images is blocked so the image being
            // clicked cannot change underneath.
            if (SelectingFlag) {
                buttonBack.Enabled = false;
                buttonFront.Enabled = false;
            } else {
                buttonBack.Enabled = true;
                buttonFront.Enabled = true;
            }
            // The key-colour button depends only on the background having been loaded, not on the
            // character image.
            if (string.IsNullOrEmpty(BackName)) {
                buttonBackColor.Enabled = false;
            } else {
                buttonBackColor.Enabled = true;
            }
            // Combine needs both display names set and is also blocked during colour picking.
            if (string.IsNullOrEmpty(BackName) || string.IsNullOrEmpty(CharName)) {
                buttonCombine.Enabled = false;
            } else {
                if (SelectingFlag) {
                    buttonCombine.Enabled = false;
                } else {
                    buttonCombine.Enabled = true;
                }
            }
            // Save is allowed only after a combine has run and no colour pick is in progress.
            if (SavableFlag) {
                if (SelectingFlag) {
                    buttonSave.Enabled = false;
                } else {
                    buttonSave.Enabled = true;
                }
            } else {
                buttonSave.Enabled = false;
            }
        }
        /// <summary>
        /// 各コントロールの表示
        /// </summary>
        private void UpdateControl() {
            // Enable states are recomputed before the text boxes are refilled from the stored
            // names.
            SetEnable();
            textBackImage.Text = BackName;
            textBoxFront.Text = CharName;
        }
        /// <summary>
        /// ピクチャブックスに画像を描画
        /// </summary>
        /// <param name="pbox">対象ピクチャ</param>
        /// <param name="bmp">描画画像</param>
        private void DrawImage(PictureBox pbox, Bitmap bmp) {
            // Draws immediately through a temporary Graphics; nothing is retained, so the Paint
            // handlers redraw from the same fields whenever the box is invalidated.
            Graphics gs = pbox.CreateGraphics();
            DrawGraphics(gs, pbox, bmp);
            gs.Dispose();
        }
        /// <summary>
        /// グラフィックにビットマップを描画
        /// </summary>
        /// <param name="gs">対象グラフィック</param>
        /// <param name="pbox">対象ピクチャ</param>
        /// <param name="bmp">描画画像</param>
        private void DrawGraphics(Graphics gs, PictureBox pbox, Bitmap bmp) {
            // Scales the image to fit the box while keeping its aspect ratio, using the smaller
            // ratio, and anchors it at the top-left corner. For a 348x461 box and a 696x461 image,
            // ratx is 0.5 and raty is 1.0, so the image is drawn at 348x230. The bitmap must not
            // be null.
            gs.Clear(pbox.BackColor);
            double ratx = (double)pbox.Width / bmp.Width;
            double raty = (double)pbox.Height / bmp.Height;
            int w, h;
            if (ratx < raty) {
                w = (int)(bmp.Width * ratx);
                h = (int)(bmp.Height * ratx);
            } else {
                w = (int)(bmp.Width * raty);
                h = (int)(bmp.Height * raty);
            }
            gs.DrawImage(bmp, 0, 0, w, h);
        }
        /// <summary>
        /// ピクチャブックスに色を描画
        /// </summary>
        /// <param name="pbox">対象ピクチャ</param>
        /// <param name="col">描画色</param>
        private void DrawColor(PictureBox pbox, Color col) {
            Graphics gs = pbox.CreateGraphics();
            DrawColorGraphics(gs, pbox, col);
            gs.Dispose();
        }
        /// <summary>
        /// グラフィックに色を描画
        /// </summary>
        /// <param name="gs">対象グラフィック</param>
        /// <param name="pbox">対象ピクチャ</param>
        /// <param name="col">描画色</param>
        private void DrawColorGraphics(Graphics gs, PictureBox pbox, Color col) {
            // Fills the whole box with the colour; the brush is disposed here because a new one is
            // made on each call.
            SolidBrush brs = new SolidBrush(col);
            Rectangle rect = new Rectangle(0, 0, pbox.Width, pbox.Height);
            gs.FillRectangle(brs, rect);
            brs.Dispose();
        }
        /// <summary>
        /// フォームのロード時
        /// </summary>
        /// <param name="sender">フォーム</param>
        /// <param name="e">イベント</param>
        private void FormMain_Load(object sender, EventArgs e) {
            // Drops on the picture boxes are enabled in code at load; the form itself has
            // AllowDrop set in the designer.
            pictureBoxBack.AllowDrop = true;
            pictureBoxFront.AllowDrop = true;
            UpdateControl();
        }
        /// <summary>
        /// フォームの再描画時
        /// </summary>
        /// <param name="sender">フォーム</param>
        /// <param name="e">イベント</param>
        private void FormMain_Paint(object sender, PaintEventArgs e) {
            // Every repaint of the form resyncs button states and file names with the fields.
            UpdateControl();
        }
        /// <summary>
        /// 背景ピクチャ画像の描画
        /// </summary>
        /// <param name="sender">ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxBack_Paint(object sender, PaintEventArgs e) {
            // Once a composite exists, the background box shows it instead of the original
            // background; loading either image clears SavableFlag and brings the background back.
            if (SavableFlag) {
                DrawGraphics(e.Graphics, pictureBoxBack, CombiImage);
            } else {
                // The name, not the bitmap, is tested to decide whether a background has been
                // loaded.
                if (string.IsNullOrEmpty(BackName)) {
                    e.Graphics.Clear(pictureBoxBack.BackColor);
                } else {
                    DrawGraphics(e.Graphics, pictureBoxBack, BackImage);
                }
            }
        }
        /// <summary>
        /// キャラクターピクチャ画像の描画
        /// </summary>
        /// <param name="sender">ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxFront_Paint(object sender, PaintEventArgs e) {
            if (string.IsNullOrEmpty(CharName)) {
                e.Graphics.Clear(pictureBoxFront.BackColor);
            } else {
                DrawGraphics(e.Graphics, pictureBoxFront, CharImage);
            }
        }
        /// <summary>
        /// 背景色ピクチャの描画
        /// </summary>
        /// <param name="sender">ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxBackColor_Paint(object sender, PaintEventArgs e) {
            DrawColorGraphics(e.Graphics, pictureBoxBackColor, SelBackColor);
        }
        /// <summary>
        /// BMPファイルを読みこむ（パレット持ちはBGRAに展開）
        /// </summary>
        /// <param name="bmpname">BMPファイル名</param>
        /// <returns>Bitmap</returns>
        private Bitmap ReadBitmap(string bmpname) {
            // Indexed 1-bit and 8-bit images are expanded to 32bpp ARGB, so their pixels can be
            // compared and copied as ARGB values. Every other format, including 4-bit indexed, is
            // returned exactly as loaded.
            Bitmap bmp = new Bitmap(bmpname);
            Bitmap ret;
            switch (bmp.PixelFormat) {
                case PixelFormat.Format1bppIndexed:
                    ret = Expand1bppIndexed(bmp);
                    break;
                case PixelFormat.Format8bppIndexed:
                    ret = Expand8bppIndexed(bmp);
                    break;
                default:
                    ret = bmp;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// パレットを持ったBMP展開（1bit形式）
        /// </summary>
        /// <param name="bmp">BMP</param>
        /// <returns>展開した画像</returns>
        private unsafe Bitmap Expand1bppIndexed(Bitmap bmp) {
            // Each pixel's bit is looked up in the palette and written as a 32bpp colour into a
            // new bitmap of the same size; the source bitmap is left unchanged.
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            Bitmap cbmp = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
            ColorPalette palette = bmp.Palette;
            BitmapData srcdata = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format1bppIndexed);
            BitmapData dstdata = cbmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte* pbmp = (byte*)srcdata.Scan0.ToPointer();
            byte* pcbmp = (byte*)dstdata.Scan0.ToPointer();
            for (int y = 0; y < bmp.Height; y++) {
                for (int x = 0; x < bmp.Width; x++) {
                    byte* pindex;
                    // Eight pixels share a byte with the leftmost pixel in the high bit. For x =
                    // 10 this reads byte 1 of the row with mask 0x80 >> 2 = 0x20. Rows are
                    // addressed through Stride because rows can be padded beyond their pixel
                    // width.
                    pindex = pbmp + srcdata.Stride * y + (x / 8);
                    int index = ((*pindex) & (0x80 >> (x % 8))) != 0 ? 1 : 0;
                    ARGB* pcpixel = (ARGB*)(pcbmp + dstdata.Stride * y + 4 * x);
                    ARGB.SetColor(pcpixel, palette.Entries[index]);
                }
            }
            // Both bitmaps must be unlocked before the new one is returned and used for drawing or
            // further locking.
            bmp.UnlockBits(srcdata);
            cbmp.UnlockBits(dstdata);
            return cbmp;
        }
        /// <summary>
        /// パレットを持ったBMP展開（8bit形式）
        /// </summary>
        /// <param name="bmp">BMP</param>
        /// <returns>展開した画像</returns>
        private unsafe Bitmap Expand8bppIndexed(Bitmap bmp) {
            // Same walk as the 1-bit expansion, but each source byte is itself the palette index.
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            Bitmap cbmp = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format32bppArgb);
            ColorPalette palette = bmp.Palette;
            BitmapData srcdata = bmp.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format8bppIndexed);
            BitmapData dstdata = cbmp.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            byte* pbmp = (byte*)srcdata.Scan0.ToPointer();
            byte* pcbmp = (byte*)dstdata.Scan0.ToPointer();
            for (int y = 0; y < bmp.Height; y++) {
                for (int x = 0; x < bmp.Width; x++) {
                    byte* pindex;
                    pindex = pbmp + srcdata.Stride * y + x;
                    int index = *pindex;
                    ARGB* pcpixel = (ARGB*)(pcbmp + dstdata.Stride * y + 4 * x);
                    ARGB.SetColor(pcpixel, palette.Entries[index]);
                }
            }
            bmp.UnlockBits(srcdata);
            cbmp.UnlockBits(dstdata);
            return cbmp;
        }
        /// <summary>
        /// 「背景画像」→「参照」ボタン
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">イベント</param>
        private void buttonBack_Click(object sender, EventArgs e) {
            // The file is loaded and drawn before the name is stored. If ReadBitmap throws, the
            // stored name, and with it the enable state, stays as it was.
            string filter = "Image files|*.bmp;*.jpg;*.gif;*.png;*.tif|All files|*.*";
            openFileDialog1.Filter = filter;
            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                BackFileName = openFileDialog1.FileName;
                BackImage = ReadBitmap(BackFileName);
                DrawImage(pictureBoxBack, BackImage);
                BackName = openFileDialog1.SafeFileName;
                textBackImage.Text = BackName;
                // A newly loaded image invalidates any earlier composite, so saving is disabled
                // until Combine runs again.
                SavableFlag = false;
                SetEnable();
            }
        }
        /// <summary>
        /// 「キャラクタ画像」→「参照」ボタン
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">イベント</param>
        private void buttonFront_Click(object sender, EventArgs e) {
            string filter = "Image files|*.bmp;*.jpg;*.gif;*.png;*.tif|All files|*.*";
            openFileDialog1.Filter = filter;
            if (openFileDialog1.ShowDialog() == DialogResult.OK) {
                CharFileName = openFileDialog1.FileName;
                CharImage = ReadBitmap(CharFileName);
                DrawImage(pictureBoxFront, CharImage);
                CharName = openFileDialog1.SafeFileName;
                textBoxFront.Text = CharName;
                SavableFlag = false;
                SetEnable();
            }
        }
        /// <summary>
        /// 「抜き取りたい背景色」ボタン
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">イベント</param>
        private void buttonBackColor_Click(object sender, EventArgs e) {
            // Toggles colour-pick mode, and the button label switches between starting and
            // cancelling it. Only a left click on the character preview ends the mode with a
            // colour chosen.
            if (SelectingFlag) {
                SelectingFlag = false;
                buttonBackColor.Text = "背景色";
                SetEnable();
            } else {
                SelectingFlag = true;
                buttonBackColor.Text = "中断";
                SetEnable();
            }
        }
        /// <summary>
        /// キャラクタ画像のマウスクリック
        /// </summary>
        /// <param name="sender">ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxFront_MouseUp(object sender, MouseEventArgs e) {
            if (SelectingFlag) {
                if (e.Button == MouseButtons.Left && CharImage != null) {
                    // Inverts the fit-to-box scaling of DrawGraphics: since the image is drawn
                    // from the top-left at scale rat, the pixel under the cursor is the click
                    // position divided by rat, rounded. With rat 0.5, a click at (100, 51) selects
                    // pixel (200, 102).
                    double ratx = (double)pictureBoxFront.Width / CharImage.Width;
                    double raty = (double)pictureBoxFront.Height / CharImage.Height;
                    double rat = ratx < raty ? ratx : raty;
                    int ix = (int)(e.X / rat + 0.5);
                    int iy = (int)(e.Y / rat + 0.5);
                    // Clicks in the empty part of the box beyond the drawn image map outside the
                    // bitmap and are ignored, so the mode stays active.
                    if (ix >= 0 && ix < CharImage.Width && iy >= 0 && iy < CharImage.Height) {
                        SelBackColor = CharImage.GetPixel(ix, iy);
                        SelectingFlag = false;
                        buttonBackColor.Text = "背景色";
                        SetEnable();
                        DrawColor(pictureBoxBackColor, SelBackColor);
                    }
                }
            }
        }
        /// <summary>
        /// 「合成」ボタン
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">イベント</param>
        private void buttonCombine_Click(object sender, EventArgs e) {
            // The composite is built first, then drawn over the background box. SavableFlag is set
            // so that later repaints of that box keep showing the composite.
            ExecuteCombine();
            DrawImage(pictureBoxBack, CombiImage);
            SavableFlag = true;
            UpdateControl();
        }
        /// <summary>
        /// 背景とキャラを合成
        /// </summary>
        private unsafe void ExecuteCombine() {
            // Locking in Format32bppArgb makes GDI+ present each image as 32bpp ARGB data whatever
            // its stored format, so the loop can treat every pixel as an ARGB struct. The sources
            // are locked read-only.
            Rectangle rectBack = new Rectangle(0, 0, BackImage.Width, BackImage.Height);
            BitmapData dataBack = BackImage.LockBits(rectBack, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Rectangle rectChar = new Rectangle(0, 0, CharImage.Width, CharImage.Height);
            BitmapData dataChar = CharImage.LockBits(rectChar, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            // Any earlier composite is disposed before being replaced, so repeated combines do not
            // hold old bitmaps.
            if (CombiImage != null) {
                CombiImage.Dispose();
            }
            // The composite always has the background's size; any part of the character that lies
            // outside it is cropped.
            CombiImage = new Bitmap(BackImage.Width, BackImage.Height, PixelFormat.Format32bppArgb);
            BitmapData dataCombi = CombiImage.LockBits(rectBack, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            int x, y;
            ARGB* pback, pchar, pcombi;
            int ix, iy, posx, posy;
            ARGB pickColor;
            pickColor.A = SelBackColor.A;
            pickColor.R = SelBackColor.R;
            pickColor.G = SelBackColor.G;
            pickColor.B = SelBackColor.B;
            // These offsets centre the character on the background. For a 400-wide background and
            // a 200-wide character, ix is -100, so background column 100 reads character column 0,
            // and columns left of it fall outside the character.
            ix = (CharImage.Width - BackImage.Width) / 2;
            iy = (CharImage.Height - BackImage.Height) / 2;
            byte* pdb, pdc, pdn;
            pdb = (byte*)dataBack.Scan0.ToPointer();
            pdc = (byte*)dataChar.Scan0.ToPointer();
            pdn = (byte*)dataCombi.Scan0.ToPointer();
            for (y = 0; y < CombiImage.Height; y++) {
                posy = y + iy;
                posx = ix;
                for (x = 0; x < CombiImage.Width; x++, posx++) {
                    pback = (ARGB*)(pdb + dataBack.Stride * y + 4 * x);
                    pcombi = (ARGB*)(pdn + dataCombi.Stride * y + 4 * x);
                    // Positions outside the character rectangle, including negative ones, take the
                    // background pixel.
                    if (rectChar.Contains(posx, posy)) {
                        pchar = (ARGB*)(pdc + dataChar.Stride * posy + 4 * posx);
                        // Only an exact four-channel match with the key colour is made
                        // transparent; near colours, such as JPEG noise around the key, are copied
                        // from the character.
                        if (*pchar == pickColor) {
                            *pcombi = *pback;
                        } else {
                            *pcombi = *pchar;
                        }
                    } else {
                        *pcombi = *pback;
                    }
                }
            }
            // All three locks are released before the composite is drawn or saved.
            BackImage.UnlockBits(dataBack);
            CharImage.UnlockBits(dataChar);
            CombiImage.UnlockBits(dataCombi);
        }
        /// <summary>
        /// 「保存」ボタン
        /// </summary>
        /// <param name="sender">ボタン</param>
        /// <param name="e">イベント</param>
        private void buttonSave_Click(object sender, EventArgs e) {
            // Guards against saving when no composite exists, even though the button is disabled
            // in that state.
            if (!SavableFlag) {
                return;
            }
            string filter = "Bitmap files|*.bmp|Jpeg files|*.jpg|PNG files|*.png|All files|*.*";
            saveFileDialog1.Filter = filter;
            if (saveFileDialog1.ShowDialog() == DialogResult.OK) {
                CombiFileName = saveFileDialog1.FileName;
                // The lower-cased copy lets the extension match case-insensitively, so "OUT.PNG"
                // saves as PNG.
                CombiName = CombiFileName.ToLower();
                // Characters after the last dot are copied into this buffer; the remaining slots
                // stay '\0'. If the name has no dot, the buffer stays all '\0', no entry matches,
                // and the image is saved as BMP.
                char[] ext = new char[256];
                int len, i;
                len = CombiName.Length;
                for (i = len - 1; i >= 0; i--) {
                    if (CombiFileName[i] == '.') {
                        CombiName.CopyTo(i + 1, ext, 0, len - i - 1);
                        break;
                    }
                }
                // GIF and TIFF are recognised here even though the save filter lists only BMP,
                // JPEG and PNG. Any unrecognised extension falls back to BMP.
                ext_table[] ext_table = {new ext_table("bmp", ImageFormat.Bmp),
                                         new ext_table("jpg", ImageFormat.Jpeg),
                                         new ext_table("gif", ImageFormat.Gif),
                                         new ext_table("png", ImageFormat.Png),
                                         new ext_table("tif", ImageFormat.Tiff),
                                        };
                ImageFormat enc = ImageFormat.Bmp;
                for (i = 0; i < ext_table.Length; i++) {
                    if (CheckExtention(ext, ext_table[i].ext_str)) {
                        enc = ext_table[i].imgfmt;
                        break;
                    }
                }
                // Only the two caught exception types produce a message; any other failure from
                // Save propagates out of the handler.
                try {
                    CombiImage.Save(CombiFileName, enc);
                }
                catch (ArgumentNullException) {
                    MessageBox.Show("保存ファイル名が異常です");
                }
                catch (ExternalException) {
                    MessageBox.Show("イメージ形式が異常です");
                }
            }
        }
        /// <summary>
        /// 拡張子のチェック
        /// </summary>
        /// <param name="ext">ファイル文字列</param>
        /// <param name="ext_str">拡張子</param>
        /// <returns>否定/肯定</returns>
        private bool CheckExtention(char[] ext, string ext_str) {
            // Only the first ext_str.Length characters are compared, so a longer extension that
            // starts with a table entry also matches; for example "tiff" matches "tif".
            for (int i = 0; i < ext_str.Length; i++) {
                if (ext[i] != ext_str[i]) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// ドロップ検出（フォーム）
        /// </summary>
        /// <param name="sender">フォーム</param>
        /// <param name="e">イベント</param>
        private void FormMain_DragEnter(object sender, DragEventArgs e) {
            // A drag is accepted only when it carries files and no colour pick is in progress; the
            // two picture-box handlers below apply the same rule.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                if (SelectingFlag) {
                    e.Effect = DragDropEffects.None;
                } else {
                    e.Effect = DragDropEffects.All;
                }
            } else {
                e.Effect = DragDropEffects.None;
            }
        }
        /// <summary>
        /// フルパスからファイル名を取得
        /// </summary>
        /// <param name="path">フルパス</param>
        /// <returns>ファイル名</returns>
        private string PathToFileName(string path) {
            // LastIndexOf returns -1 when there is no backslash, so Substring(0) then returns the
            // whole path.
            int ix = path.LastIndexOf('\\');
            return path.Substring(ix + 1);
        }
        /// <summary>
        /// 背景ピクチャへドロップ
        /// </summary>
        /// <param name="sender">ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxBack_DragDrop(object sender, DragEventArgs e) {
            // Drops are ignored during colour picking, matching the drag-enter refusal.
            if (SelectingFlag) {
                return;
            }
            string[] filelist =  (string[])e.Data.GetData(DataFormats.FileDrop, false);
            // Each dropped file is loaded in turn and replaces the previous one, so with several
            // files only the last remains as the background.
            for (int i = 0; i < filelist.Length; i++) {
                BackFileName = filelist[i];
                BackImage = ReadBitmap(BackFileName);
                DrawImage(pictureBoxBack, BackImage);
                BackName = PathToFileName(BackFileName);
                textBackImage.Text = BackName;
                SavableFlag = false;
                SetEnable();
            }
        }
        /// <summary>
        /// キャラピクチャへドロップ
        /// </summary>
        /// <param name="sender">ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxFront_DragDrop(object sender, DragEventArgs e) {
            if (SelectingFlag) {
                return;
            }
            string[] filelist = (string[])e.Data.GetData(DataFormats.FileDrop, false);
            // As with the background, only the last of several dropped files remains loaded as the
            // character image.
            for (int i = 0; i < filelist.Length; i++) {
                CharFileName = filelist[i];
                CharImage = ReadBitmap(CharFileName);
                DrawImage(pictureBoxFront, CharImage);
                CharName = PathToFileName(CharFileName);
                textBoxFront.Text = CharName;
                SavableFlag = false;
                SetEnable();
            }
        }
        /// <summary>
        /// ドロップ検出（背景ピクチャ）
        /// </summary>
        /// <param name="sender">背景ピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxBack_DragEnter(object sender, DragEventArgs e) {
            // Only file drops outside colour-pick mode are accepted; anything else shows the
            // no-drop cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                if (SelectingFlag) {
                    e.Effect = DragDropEffects.None;
                } else {
                    e.Effect = DragDropEffects.All;
                }
            } else {
                e.Effect = DragDropEffects.None;
            }
        }
        /// <summary>
        /// ドロップ検出（キャラピクチャ）
        /// </summary>
        /// <param name="sender">キャラピクチャ</param>
        /// <param name="e">イベント</param>
        private void pictureBoxFront_DragEnter(object sender, DragEventArgs e) {
            // Same acceptance rule as the background box, so either box can take a file drop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                if (SelectingFlag) {
                    e.Effect = DragDropEffects.None;
                } else {
                    e.Effect = DragDropEffects.All;
                }
            } else {
                e.Effect = DragDropEffects.None;
            }
        }
    }
}
