/*
 * Checks the static helpers in ModelUtils and DateUtils. These cover file and record types by
 * extension, raw paths and file names from URLs or paths, the size-and-retry buffer read of
 * GetMutableString, and date serialization and millisecond conversion. The constructor installs
 * WpfStandIn before any app type is used.
 */
using System;
using System.Text;
using DE.Model.Utils;
using DE.Tests.Support;
using Xunit;

namespace DE.Tests
{
    public class ModelUtilsTests
    {
        public ModelUtilsTests()
        {
            WpfStandIn.Install();
        }

        /// <summary>
        /// The extension match ignores case (A.PDF, loan.Acsm), and ACSM is a file type that has no
        /// record type.
        /// </summary>
        [Theory]
        [InlineData("C:\\Books\\A.PDF", FILE_TYPE.PDF, RECORD_TYPE.PDF)]
        [InlineData("file:///C:/Books/b.epub", FILE_TYPE.EPUB, RECORD_TYPE.EPUB)]
        [InlineData("C:\\Downloads\\loan.Acsm", FILE_TYPE.ACSM, RECORD_TYPE.UNKNOWN)]
        [InlineData("C:\\Books\\notes.txt", FILE_TYPE.UNKNOWN, RECORD_TYPE.UNKNOWN)]
        public void FileAndBookTypeFollowTheExtension(string url, FILE_TYPE fileType, RECORD_TYPE bookType)
        {
            Assert.Equal(fileType, ModelUtils.GetFileType(url));
            Assert.Equal(bookType, ModelUtils.GetBookType(url));
        }

        [Fact]
        public void RawPathDropsTheFilePrefixDecodesAndUsesBackslashes()
        {
            // The file prefix is dropped, %20 is decoded and slashes become backslashes, while a
            // plain path or bare drive comes back unchanged.
            Assert.Equal("C:\\My Books\\a b.pdf", ModelUtils.GetRawPath("file:///C:/My%20Books/a%20b.pdf"));
            Assert.Equal("C:", ModelUtils.GetRawPath("C:"));
            Assert.Equal("C:\\Books\\a.pdf", ModelUtils.GetRawPath("C:\\Books\\a.pdf"));
        }

        /// <summary>
        /// A name with no separator before it yields an empty string, not the name.
        /// </summary>
        [Theory]
        [InlineData("file:///C:/My%20Books/a%20b.pdf", "a b.pdf")]
        [InlineData("C:\\Books\\c.epub", "c.epub")]
        [InlineData("c.epub", "")]
        public void FileNameIsTheLastPartOfTheUrlOrPath(string url, string name)
        {
            Assert.Equal(name, ModelUtils.GetFileName(url));
        }

        [Fact]
        public void MutableStringRetriesOnceWithTheReportedSize()
        {
            string text = new string('x', 300);
            int calls = 0;
            // Two calls are expected, so the first buffer must be smaller than 301 bytes, which is
            // 300 characters plus the terminating zero; the reported size then fits on the second
            // call.
            string result = ModelUtils.GetMutableString((byte[] buffer, ref uint size) =>
            {
                calls++;
                byte[] bytes = Encoding.UTF8.GetBytes(text + "\0");
                if (buffer.Length >= bytes.Length)
                {
                    Array.Copy(bytes, buffer, bytes.Length);
                }
                // The needed size, terminator included, is reported on every call, whether the
                // text was copied or not.
                size = (uint)bytes.Length;
            });
            Assert.Equal(text, result);
            Assert.Equal(2, calls);
        }

        [Fact]
        public void DatesSerializeAsUtcAndMillisecondsDropTheirRemainder()
        {
            DateTime date = new DateTime(2020, 5, 17, 8, 30, 5);
            // The time is written as given with a "-00:00" offset, and reading it back gives an
            // equal DateTime.
            Assert.Equal("2020-05-17T08:30:05-00:00", DateUtils.Serialize(date));
            Assert.Equal(date, DateUtils.Deserialize(DateUtils.Serialize(date)));
            // Zero milliseconds maps to the default DateTime, not to 1970.
            Assert.Equal(new DateTime(), DateUtils.ConvertUtcMillisecondToLocalTime(0));
            DateTime utc = new DateTime(1970, 1, 1, 0, 0, 1);
            // 1500 ms is one second past 1970 UTC in local time; the remaining 500 ms are dropped.
            Assert.Equal(TimeZoneInfo.ConvertTimeFromUtc(utc, TimeZoneInfo.Local), DateUtils.ConvertUtcMillisecondToLocalTime(1500));
        }
    }
}
