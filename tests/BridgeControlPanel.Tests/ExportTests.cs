/*
 * Checks that BitmapConverter maps a small bitmap to each pixel format and that ExcelWrapper
 * writes a readable .xls. The indexed formats take their colours from palettes that Converter
 * loads from XML. Each result is checked pixel by pixel, then saved as a BMP and reloaded to
 * confirm the format and pixels survive. The RGB formats are checked on one pixel, and the
 * workbook is read back with NPOI.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    public class ExportTests
    {
        /// <summary>
        /// These colours sit near palette entries without matching them, so the nearest colour must
        /// be chosen.
        /// </summary>
        private static readonly Color Reddish = Color.FromArgb(250, 20, 20);
        private static readonly Color Whitish = Color.FromArgb(230, 230, 240);
        private static readonly Color Bluish = Color.FromArgb(20, 20, 230);
        private static readonly Color DarkGrey = Color.FromArgb(100, 100, 100);

        /// <summary>
        /// 9 x 2: row 0 repeats reddish, whitish, bluish; row 1 is dark grey.
        /// </summary>
        private static Bitmap Source()
        {
            Bitmap bmp = new Bitmap(9, 2, PixelFormat.Format32bppArgb);
            for (int x = 0; x < 9; x++)
            {
                // x % 3 picks the colour: 0 gives reddish, 1 whitish and 2 bluish.
                bmp.SetPixel(x, 0, x % 3 == 0 ? Reddish : x % 3 == 1 ? Whitish : Bluish);
                bmp.SetPixel(x, 1, DarkGrey);
            }
            return bmp;
        }

        private static BitmapConverter Converter()
        {
            BitmapConverter converter = new BitmapConverter();
            // The 8 bpp palette lists its colours in a different order from the 4 bpp one, so a
            // match must go by colour and not by position. It alone holds a grey.
            converter.LoadAllXMLPaletters(
                "<paletters>" +
                "<palette bpp='1'><color>#000000</color><color>#FFFFFF</color></palette>" +
                "<palette bpp='4'><color>#000000</color><color>#FF0000</color><color>#0000FF</color><color>#FFFFFF</color></palette>" +
                "<palette bpp='8'><color>#FFFFFF</color><color>#0000FF</color><color>#FF0000</color><color>#606060</color></palette>" +
                "</paletters>");
            return converter;
        }

        private static void AssertPixels(Bitmap bmp, Color[] row0, Color row1)
        {
            for (int x = 0; x < 9; x++)
            {
                // row0 is indexed by x % 3, matching the cycle in Source.
                Assert.Equal(row0[x % 3].ToArgb(), bmp.GetPixel(x, 0).ToArgb());
                Assert.Equal(row1.ToArgb(), bmp.GetPixel(x, 1).ToArgb());
            }
        }

        [Fact]
        public void IndexedFormatsTakeTheNearestPaletteColourAndSaveAsBmp()
        {
            BitmapConverter converter = Converter();
            Color grey = Color.FromArgb(0x60, 0x60, 0x60);
            // The 1 bpp palette has only black and white, so reddish, bluish and grey all fall to
            // black. In grey scale, reddish gives 0.299*250 + 0.587*20 + 0.114*20 = 88.8, which
            // rounds to 89. Whitish gives 231.1 and bluish 43.9, which round to 231 and 44, and
            // grey 100 stays 100.
            var cases = new[]
            {
                Tuple.Create(converter.Get1BppBitmap(Source()), PixelFormat.Format1bppIndexed, new[] { Color.Black, Color.White, Color.Black }, Color.Black),
                Tuple.Create(converter.Get4BppBitmap(Source()), PixelFormat.Format4bppIndexed, new[] { Color.Red, Color.White, Color.Blue }, Color.Black),
                Tuple.Create(converter.Get8BppBitmap(Source()), PixelFormat.Format8bppIndexed, new[] { Color.Red, Color.White, Color.Blue }, grey),
                // grey scale: the luminance 0.299 R + 0.587 G + 0.114 B
                Tuple.Create(converter.Get8BppBitmapGS(Source()), PixelFormat.Format8bppIndexed,
                             new[] { Color.FromArgb(89, 89, 89), Color.FromArgb(231, 231, 231), Color.FromArgb(44, 44, 44) }, DarkGrey),
            };
            // A single temp file serves every case, and each Save overwrites it.
            string file = Path.GetTempFileName();
            try
            {
                foreach (var c in cases)
                {
                    Assert.Equal(c.Item2, c.Item1.PixelFormat);
                    AssertPixels(c.Item1, c.Item3, c.Item4);
                    c.Item1.Save(file, ImageFormat.Bmp);
                    // A Bitmap loaded from a file keeps the file open until disposed, and the next
                    // Save writes to that same file.
                    using (Bitmap saved = new Bitmap(file))
                    {
                        Assert.Equal(c.Item2, saved.PixelFormat);
                        AssertPixels(saved, c.Item3, c.Item4);
                    }
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void RgbFormatsKeepTheTopBitsOfEachChannel()
        {
            BitmapConverter converter = Converter();
            Bitmap source = new Bitmap(1, 1, PixelFormat.Format32bppArgb);
            source.SetPixel(0, 0, Color.FromArgb(30, 60, 200));

            // Each channel keeps its top bits, and on read-back those bits are repeated into the
            // low ones. With 5 bits, 60 keeps 7, giving 56 | 1 = 57, and 200 keeps 25, giving 200
            // | 6 = 206. In 16 bpp, green has 6 bits, so 60 stays 60.
            Assert.Equal(Color.FromArgb(24, 57, 206).ToArgb(), converter.Get15BppBitmap(source).GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(24, 60, 206).ToArgb(), converter.Get16BppBitmap(source).GetPixel(0, 0).ToArgb());
            Bitmap bmp24 = converter.Get24BppBitmap(source);
            Bitmap bmp32 = converter.Get32BppBitmap(source);
            // 24 and 32 bpp hold 8 bits per channel, so the colour comes back exactly.
            Assert.Equal(PixelFormat.Format24bppRgb, bmp24.PixelFormat);
            Assert.Equal(PixelFormat.Format32bppArgb, bmp32.PixelFormat);
            Assert.Equal(Color.FromArgb(30, 60, 200).ToArgb(), bmp24.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(30, 60, 200).ToArgb(), bmp32.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void ExcelWorkbookIsSavedAsXlsWithHeaderAndNumbers()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (ExcelWrapper xl = new ExcelWrapper())
                {
                    Assert.True(xl.IsExcelActive());
                    object wb = xl.AddWorkBook(xl.GetWorkBooks());
                    object sheet = xl.GetActiveSheet(wb);
                    // Cell takes a 1-based row then column, so (1, 1) is row 0, cell 0 for NPOI.
                    xl.Cell(sheet, 1, 1, "X");
                    xl.Cell(sheet, 1, 2, "Temp");
                    // A long and the numeric string "12.5" are expected to become numeric cells,
                    // while "n/a" stays text.
                    xl.Cell(sheet, 2, 1, 1500L);
                    xl.Cell(sheet, 2, 2, 12.5.ToString());
                    xl.Cell(sheet, 3, 2, "n/a");
                    xl.SaveAs(wb, file);
                    // The workbook is closed, and the wrapper disposed, before the file is opened
                    // for reading.
                    xl.Close(wb);
                }
                using (FileStream fs = File.OpenRead(file))
                {
                    ISheet sheet = new HSSFWorkbook(fs).GetSheetAt(0);
                    Assert.Equal("X", sheet.GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal("Temp", sheet.GetRow(0).GetCell(1).StringCellValue);
                    Assert.Equal(1500, sheet.GetRow(1).GetCell(0).NumericCellValue);
                    Assert.Equal(12.5, sheet.GetRow(1).GetCell(1).NumericCellValue);
                    Assert.Equal(CellType.String, sheet.GetRow(2).GetCell(1).CellType);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the temp file does not stay behind.
                File.Delete(file);
            }
        }
    }
}
