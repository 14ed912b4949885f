/*
 * Tests DLD2IICConverter directly for slave 0x0A. Convert writes the text to a temp file, converts
 * it and deletes the file in finally. Each record line becomes one write command, and blank or
 * whitespace lines are skipped. A bad line fails with its line number in the error, and a missing
 * or empty file fails with a non-empty error.
 */
using System;
using System.IO;
using USBtoI2C;
using Xunit;

namespace BridgeControlPanel.Tests
{
    public class BootloaderTests
    {
        private static bool Convert(string text, out string script, out string error)
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, text);
                return new DLD2IICConverter().ConvertDLDToIICScript(0x0A, path, out script, out error);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void RecordsBecomeOneWritePerLine()
        {
            string script, error;
            Assert.True(Convert("ff380001020304050607\r\n\r\n  \r\n0A0B\r\n", out script, out error));
            Assert.Equal("w 0A FF 38 00 01 02 03 04 05 06 07 p\r\nw 0A 0A 0B p", script);
        }

        [Theory]
        [InlineData("FF38\r\n\r\nFF3G\r\n")]    // not a hex digit
        [InlineData("FF38\r\n\r\nFF380\r\n")]   // half a byte
        public void BadLineIsNamed(string text)
        {
            string script, error;
            Assert.False(Convert(text, out script, out error));
            Assert.Contains("Line 3 ", error);
        }

        [Fact]
        public void UnreadableOrEmptyFileFails()
        {
            string script, error;
            Assert.False(new DLD2IICConverter().ConvertDLDToIICScript(0x0A,
                Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dld"), out script, out error));
            Assert.NotEqual("", error);
            Assert.False(Convert("\r\n \r\n", out script, out error));
            Assert.NotEqual("", error);
        }
    }
}
