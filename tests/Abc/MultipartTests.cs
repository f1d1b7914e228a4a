/*
 * Feeds hand-built multipart/form-data bodies to the multipart parser, either whole or in small
 * chunks. The tests then check the parts found and the spooling of file contents to temporary
 * files. They also check that releasing the parts removes those files and that exporting gives
 * back the exact body.
 */
using System.IO;
using System.Text;
using WebSupergoo.ABCUpload5;
using Xunit;

namespace Tests.Abc {
    public class MultipartTests {
        /// <summary>
        /// The delimiter line as it appears in the body, with its two leading dashes; the boundary
        /// parameter is this text without them.
        /// </summary>
        const string Boundary = "--------------------------4f1c2a9d3b7e8c60";

        /// <summary>
        /// Builds one part: the delimiter, Content-Disposition, an optional Content-Type, a blank
        /// line, then the body and its closing CRLF.
        /// </summary>
        static string Part(string disposition, string contentType, string body) {
            return Boundary + "\r\nContent-Disposition: form-data; " + disposition + "\r\n"
                + (contentType == null ? "" : "Content-Type: " + contentType + "\r\n") + "\r\n" + body + "\r\n";
        }

        /// <summary>
        /// 65001 is the UTF-8 code page, matching how the test bodies are encoded. The loop cuts
        /// the body into chunkSize pieces, with the last one shorter, so a delimiter can fall
        /// across two calls.
        /// </summary>
        static MultipartFormat.MultipartParser Parse(byte[] body, int chunkSize, bool optimize) {
            var parser = new MultipartFormat.MultipartParser(65001, true, true, optimize);
            for (int at = 0; at < body.Length; at += chunkSize) {
                byte[] chunk = new byte[System.Math.Min(chunkSize, body.Length - at)];
                System.Array.Copy(body, at, chunk, 0, chunk.Length);
                parser.ParseBuffer(chunk);
            }
            return parser;
        }

        [Fact]
        public void FieldsAndTwoFilesAreParsedSpooledAndReserialized() {
            byte[] body = Encoding.UTF8.GetBytes(Part("name=\"title\"", null, "Summer")
                + Part("name=\"photo\"; filename=\"beach.jpg\"", "image/jpeg", "\u00ff\u00d8JPEGDATA")
                + Part("name=\"notes\"; filename=\"n\u00e5.txt\"", "text/plain", "line one\r\nline two")
                + Part("name=\"album\"", null, "7") + Boundary + "--\r\n");
            // The body is fed in one piece. Fields get no data and no temporary file. A file
            // part's Data holds its file name bytes, and its contents go to a temporary file.
            var parser = Parse(body, body.Length, true);

            Assert.Equal(4, parser.PartCount);
            Assert.Equal(new[] { "title", "photo", "notes", "album" }, new[] { parser[0].Name, parser[1].Name, parser[2].Name, parser[3].Name });
            Assert.False(parser[0].HasData);
            Assert.Null(parser[0].TempFile);
            Assert.Equal("beach.jpg", Encoding.UTF8.GetString(parser[1].Data));
            Assert.Equal("image/jpeg", parser[1].ContentType);
            Assert.Equal("line one\r\nline two", File.ReadAllText(parser[2].TempFile.FilePath));
            // BoundaryText rebuilds the content type header from the boundary found in the body.
            Assert.Equal("multipart/form-data; boundary=" + Boundary.Substring(2), parser.BoundaryText);
            // ExportBytes(0) reproduces the body byte for byte, so every header and separator is
            // kept.
            Assert.Equal(body, parser.ExportBytes(0));
            string temp = parser[1].TempFile.FilePath;
            // Releasing the parts deletes their temporary files.
            parser.ReleaseParts();
            Assert.False(File.Exists(temp));
        }

        [Fact]
        public void BodySplitAcrossBuffersWithBoundaryLikeDataParsesTheSame() {
            // The first value holds "--", the file holds a line break and the boundary's first half.
            string inner = "a\r\n" + Boundary.Substring(0, 20) + " not the end";
            byte[] body = Encoding.ASCII.GetBytes(Part("name=\"a\"", null, "x -- y")
                + Part("name=\"f\"; filename=\"f.bin\"", "application/octet-stream", inner) + Boundary + "--\r\n");
            // Every chunk size, with and without the optimize flag, must give the same two parts
            // and the same file contents. A size of 1 makes every partial match of the delimiter
            // span several calls.
            foreach (int size in new[] { 1, 7, 64, 100 }) {
                foreach (bool optimize in new[] { true, false }) {
                    var parser = Parse(body, size, optimize);
                    Assert.Equal(2, parser.PartCount);
                    Assert.Equal(inner, File.ReadAllText(parser[1].TempFile.FilePath));
                    Assert.Equal(body, parser.ExportBytes(0));
                    parser.ReleaseParts();
                }
            }
        }

        [Fact]
        public void PartWithoutFileNameStaysAField() {
            byte[] body = Encoding.ASCII.GetBytes(Part("name=\"file\"", "text/plain", "inline") + Boundary + "--\r\n");
            var parser = Parse(body, body.Length, true);
            Assert.Equal("file", parser[0].Name);
            Assert.False(parser[0].HasData);
            Assert.Null(parser[0].TempFile);
            // With no file part in the body, LastPartBytes stays null.
            Assert.Null(parser.LastPartBytes);
            Assert.Equal(body, parser.ExportBytes(0));
        }
    }
}
