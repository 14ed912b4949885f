using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Xml;

namespace USBtoI2C
{
    /// <summary>
    /// Converts a bitmap into the pixel formats the export dialog offers.
    /// The indexed formats take their palettes from the palette XML
    /// (see LoadAllXMLPaletters) and map every pixel to the nearest palette colour.
    /// </summary>
    public class BitmapConverter
    {
        private Dictionary<int, Color[]> paletters = new Dictionary<int, Color[]>();

        /// <summary>
        /// Loads the palettes from an XML string:
        /// &lt;paletters&gt;&lt;palette bpp="1|4|8"&gt;&lt;color&gt;#RRGGBB&lt;/color&gt;...&lt;/palette&gt;...&lt;/paletters&gt;.
        /// A palette for a bpp already loaded replaces it.
        /// </summary>
        public void LoadAllXMLPaletters(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode palette in doc.SelectNodes("/paletters/palette"))
            {
                // A palette without a bpp attribute fails here with a NullReferenceException, and
                // a non-numeric bpp fails with a FormatException.
                int bpp = int.Parse(palette.Attributes["bpp"].Value, CultureInfo.InvariantCulture);
                XmlNodeList colors = palette.SelectNodes("color");
                // A palette may be shorter than 1 << bpp. For 4 bpp that is 1 to 16 colours;
                // GetIndexedBitmap fills the unused entries with black. Because of this limit, no
                // index can spill into a neighbouring pixel's bits.
                if (colors.Count == 0 || colors.Count > (1 << bpp))
                    throw new FormatException("Palette for " + bpp + " bpp must hold 1 to " + (1 << bpp) + " colours");
                Color[] entries = new Color[colors.Count];
                for (int i = 0; i < colors.Count; i++)
                {
                    // The '#' is optional and surrounding whitespace is ignored, so " #00FF00 "
                    // and "00FF00" give the same colour.
                    string s = colors[i].InnerText.Trim().TrimStart('#');
                    // The parsed 0xRRGGBB value has alpha 0, so the outer FromArgb forces it
                    // opaque: "#FF0000" becomes opaque red rather than transparent.
                    entries[i] = Color.FromArgb(255, Color.FromArgb(int.Parse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture)));
                }
                // A later palette with the same bpp overwrites an earlier one.
                paletters[bpp] = entries;
            }
        }

        public Bitmap Get1BppBitmap(Bitmap bmp)
        {
            return GetPaletteBitmap(bmp, PixelFormat.Format1bppIndexed, 1);
        }

        public Bitmap Get4BppBitmap(Bitmap bmp)
        {
            return GetPaletteBitmap(bmp, PixelFormat.Format4bppIndexed, 4);
        }

        public Bitmap Get8BppBitmap(Bitmap bmp)
        {
            return GetPaletteBitmap(bmp, PixelFormat.Format8bppIndexed, 8);
        }

        /// <summary>
        /// 8 bit grey scale: a palette of 256 greys, the index is the pixel's luminance.
        /// </summary>
        public Bitmap Get8BppBitmapGS(Bitmap bmp)
        {
            Color[] greys = new Color[256];
            for (int i = 0; i < 256; i++)
                greys[i] = Color.FromArgb(i, i, i);
            // The weights add up to 1000 and the +500 rounds to the nearest value, so the index
            // stays within 0..255. White gives (1000 * 255 + 500) / 1000 = 255.
            return GetIndexedBitmap(bmp, PixelFormat.Format8bppIndexed, 8, greys, delegate(int argb)
            {
                // luminance, ITU-R BT.601 weights
                return (299 * ((argb >> 16) & 0xFF) + 587 * ((argb >> 8) & 0xFF) + 114 * (argb & 0xFF) + 500) / 1000;
            });
        }

        /// <summary>
        /// 5 bits for each of red, green and blue.
        /// </summary>
        public Bitmap Get15BppBitmap(Bitmap bmp)
        {
            return GetRgb16Bitmap(bmp, PixelFormat.Format16bppRgb555, 5);
        }

        /// <summary>
        /// 5 bits red, 6 bits green, 5 bits blue.
        /// </summary>
        public Bitmap Get16BppBitmap(Bitmap bmp)
        {
            return GetRgb16Bitmap(bmp, PixelFormat.Format16bppRgb565, 6);
        }

        public Bitmap Get24BppBitmap(Bitmap bmp)
        {
            return GetRgbBitmap(bmp, PixelFormat.Format24bppRgb, 3, delegate(int argb, byte[] row, int x)
            {
                row[x * 3] = (byte)argb;
                row[x * 3 + 1] = (byte)(argb >> 8);
                row[x * 3 + 2] = (byte)(argb >> 16);
            });
        }

        public Bitmap Get32BppBitmap(Bitmap bmp)
        {
            return GetRgbBitmap(bmp, PixelFormat.Format32bppArgb, 4, delegate(int argb, byte[] row, int x)
            {
                row[x * 4] = (byte)argb;
                row[x * 4 + 1] = (byte)(argb >> 8);
                row[x * 4 + 2] = (byte)(argb >> 16);
                row[x * 4 + 3] = (byte)(argb >> 24);
            });
        }

        /// <summary>
        /// 16 bit RGB: 5 bits red, greenBits green, 5 bits blue in the low bits.
        /// libgdiplus (Mono) cannot lock a 16 bit bitmap (ArgumentException): there the
        /// same reduced colours come in a 24 bit bitmap.
        /// </summary>
        private static Bitmap GetRgb16Bitmap(Bitmap bmp, PixelFormat format, int greenBits)
        {
            try
            {
                return GetRgbBitmap(bmp, format, 2, delegate(int argb, byte[] row, int x)
                {
                    // This keeps the top bits of each channel. For pure red 0xFFFF0000, 565 gives
                    // 0x1F << 11 = 0xF800 and 555 gives 0x1F << 10 = 0x7C00. Green shifts by 16 -
                    // greenBits so that its top greenBits bits land at bit 0.
                    int v = (((argb >> 19) & 0x1F) << (5 + greenBits))
                          | (((argb >> (16 - greenBits)) & ((1 << greenBits) - 1)) << 5)
                          | ((argb >> 3) & 0x1F);
                    // The 16-bit pixel is stored low byte first.
                    row[x * 2] = (byte)v;
                    row[x * 2 + 1] = (byte)(v >> 8);
                });
            }
            catch (ArgumentException)
            {
                // This branch gives the same colours as the 16-bit path, widened back to 8 bits
                // per channel by Reduce.
                return GetRgbBitmap(bmp, PixelFormat.Format24bppRgb, 3, delegate(int argb, byte[] row, int x)
                {
                    row[x * 3] = Reduce((byte)argb, 5);
                    row[x * 3 + 1] = Reduce((byte)(argb >> 8), greenBits);
                    row[x * 3 + 2] = Reduce((byte)(argb >> 16), 5);
                });
            }
        }

        /// <summary>
        /// The 8 bit value that a channel cut to its top bits shows (those bits repeated into the low bits).
        /// </summary>
        private static byte Reduce(byte v, int bits)
        {
            int top = v >> (8 - bits);
            // Example: 0xFF cut to 5 bits gives (31 << 3) | (31 >> 2) = 255, and 0x80 gives 128 |
            // 4 = 132. The shift 2 * bits - 8 needs bits of at least 4; only 5 and 6 are passed.
            return (byte)((top << (8 - bits)) | (top >> (2 * bits - 8)));
        }

        private delegate void PutPixel(int argb, byte[] row, int x);

        /// <summary>
        /// Reads the source as 32 bit ARGB, one int per pixel, row after row.
        /// </summary>
        private static int[] ReadPixels(Bitmap bmp)
        {
            int[] pixels = new int[bmp.Width * bmp.Height];
            // Locking the bitmap as Format32bppArgb converts any source format, so every pixel
            // arrives as one ARGB int.
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                                           ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                for (int y = 0; y < bmp.Height; y++)
                    Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), pixels, y * bmp.Width, bmp.Width);
            }
            finally
            {
                bmp.UnlockBits(data);
            }
            return pixels;
        }

        private static Bitmap GetRgbBitmap(Bitmap bmp, PixelFormat format, int bytesPerPixel, PutPixel put)
        {
            int width = bmp.Width;
            int[] pixels = ReadPixels(bmp);
            Bitmap result = new Bitmap(width, bmp.Height, format);
            // One buffer is reused for every row. put writes every byte of the row for each x, so
            // it needs no clearing, and only row.Length bytes are copied, which leaves the stride
            // padding untouched.
            byte[] row = new byte[width * bytesPerPixel];
            BitmapData data;
            try
            {
                data = result.LockBits(new Rectangle(0, 0, width, bmp.Height), ImageLockMode.WriteOnly, format);
            }
            catch
            {
                result.Dispose();
                throw;
            }
            try
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    for (int x = 0; x < width; x++)
                        put(pixels[y * width + x], row, x);
                    Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row.Length);
                }
            }
            finally
            {
                result.UnlockBits(data);
            }
            return result;
        }

        /// <summary>
        /// Indexed bitmap with the loaded palette for bpp, each pixel its nearest palette colour.
        /// </summary>
        private Bitmap GetPaletteBitmap(Bitmap bmp, PixelFormat format, int bpp)
        {
            Color[] palette = paletters[bpp];
            // The cache holds one entry per distinct source colour, because NearestColor scans the
            // whole palette. It lives only for this one conversion.
            Dictionary<int, int> nearest = new Dictionary<int, int>();
            return GetIndexedBitmap(bmp, format, bpp, palette, delegate(int argb)
            {
                int index;
                if (!nearest.TryGetValue(argb, out index))
                {
                    index = NearestColor(Color.FromArgb(argb), palette);
                    nearest[argb] = index;
                }
                return index;
            });
        }

        /// <summary>
        /// Builds an indexed bitmap with the given palette; getIndex maps a source pixel (ARGB) to its index.
        /// </summary>
        private static Bitmap GetIndexedBitmap(Bitmap bmp, PixelFormat format, int bpp, Color[] palette, Func<int, int> getIndex)
        {
            int width = bmp.Width;
            int[] pixels = ReadPixels(bmp);
            Bitmap result = new Bitmap(width, bmp.Height, format);
            ColorPalette pal = result.Palette;
            // The number of entries follows the format (2, 16 or 256). Edits to the entries only
            // take effect once the palette is assigned back to the bitmap.
            for (int i = 0; i < pal.Entries.Length; i++)
                pal.Entries[i] = i < palette.Length ? palette[i] : Color.Black;
            result.Palette = pal;

            // Bytes per row are rounded up: a 10 pixel row takes 2 bytes at 1 bpp and 5 bytes at 4
            // bpp.
            byte[] row = new byte[(width * bpp + 7) / 8];
            BitmapData data = result.LockBits(new Rectangle(0, 0, width, bmp.Height), ImageLockMode.WriteOnly, format);
            try
            {
                for (int y = 0; y < bmp.Height; y++)
                {
                    // Indices are ORed into the buffer, so the previous row's bits must be cleared
                    // first.
                    Array.Clear(row, 0, row.Length);
                    for (int x = 0; x < width; x++)
                    {
                        int index = getIndex(pixels[y * width + x]);
                        // pixels are packed from the high bits of each byte down
                        int bit = x * bpp;
                        // At 4 bpp, x = 0 shifts by 4 into the high nibble of byte 0 and x = 1
                        // shifts by 0 into its low nibble; at 1 bpp, x = 0 sets bit 7.
                        row[bit / 8] |= (byte)(index << (8 - bpp - bit % 8));
                    }
                    Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row.Length);
                }
            }
            finally
            {
                result.UnlockBits(data);
            }
            return result;
        }

        /// <summary>
        /// Index of the palette colour closest to c (squared RGB distance; the first wins a tie).
        /// </summary>
        private static int NearestColor(Color c, Color[] palette)
        {
            int best = 0;
            int bestDistance = int.MaxValue;
            for (int i = 0; i < palette.Length; i++)
            {
                int dr = c.R - palette[i].R;
                int dg = c.G - palette[i].G;
                int db = c.B - palette[i].B;
                // The largest distance, 3 * 255 * 255 = 195075, fits easily in an int.
                int d = dr * dr + dg * dg + db * db;
                if (d < bestDistance)
                {
                    best = i;
                    bestDistance = d;
                }
            }
            return best;
        }
    }
}
