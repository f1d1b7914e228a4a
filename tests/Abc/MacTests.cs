/*
 * Checks two pieces of the Mac file support: the mapping of a four-character type and creator pair
 * to a file extension, and the resource fork reader. The reader is fed a fork that the test builds
 * byte by byte, so the place of each resource is known in advance.
 */
using System.IO;
using WebSupergoo.ABCUpload5;
using Xunit;

namespace Tests.Abc {
    public class MacTests {
        [Fact]
        public void TypeAndCreatorMapToExtension() {
            // Each known pair maps to its extension. The "WXYZ" line shows that a creator alone
            // can decide the extension. The PDF line shows that the overload taking numeric codes
            // from StringToCode agrees with the string one. For the unknown last pair, the type
            // code itself comes back.
            Assert.Equal("JPG", MacFileTypes.GetExtension("JPEG", "8BIM"));
            Assert.Equal("HQX", MacFileTypes.GetExtension("TEXT", "BNHQ"));
            Assert.Equal("TXT", MacFileTypes.GetExtension("TEXT", "ttxt"));
            Assert.Equal("DOC", MacFileTypes.GetExtension("WXYZ", "MSWD"));
            Assert.Equal("PDF", MacFileTypes.GetExtension(MacCodec.StringToCode("PDF "), MacCodec.StringToCode("CARO")));
            Assert.Equal("Abcd", MacFileTypes.GetExtension("Abcd", "none"));
        }

        /// <summary>
        /// Writes the low size bytes of value big-endian, most significant first; e.g. Put(f, 0,
        /// 16, 4) stores 00 00 00 10.
        /// </summary>
        static void Put(byte[] fork, int at, uint value, int size) {
            for (int i = 0; i < size; i++) fork[at + i] = (byte)(value >> (8 * (size - 1 - i)));
        }

        [Fact]
        public void ResourceForkFindsEachResource() {
            // Header, data (each resource a 4-byte length and its bytes), then the map: 28-byte
            // head, type list ('TEXT' x2, 'ICN#' x1), reference lists.
            string[] data = { "first", "second!", "icon" };
            // A 16-byte header, then a data area of 12 bytes of lengths plus 16 of text (5 + 7 +
            // 4), so the map starts at 44. Then come the 28-byte map head, the 2-byte type count,
            // two 8-byte type entries and three 12-byte references, 126 bytes in all.
            byte[] fork = new byte[16 + 4 * 3 + 16 + 28 + 2 + 16 + 36];
            int mapAt = 16 + 4 * 3 + 16, at = 16;
            int[] offsets = new int[3];
            for (int i = 0; i < 3; i++) {
                // Data offsets are relative to the data area: 0, 9 and 20 here, each past the
                // previous 4-byte length and its text.
                offsets[i] = at - 16;
                Put(fork, at, (uint)data[i].Length, 4);
                for (int c = 0; c < data[i].Length; c++) fork[at + 4 + c] = (byte)data[i][c];
                at += 4 + data[i].Length;
            }
            // Header: data at 16, map at 44, data length 28, map length 82.
            Put(fork, 0, 16, 4); Put(fork, 4, (uint)mapAt, 4); Put(fork, 8, (uint)(mapAt - 16), 4); Put(fork, 12, (uint)(fork.Length - mapAt), 4);
            int types = mapAt + 28, refs = types + 2 + 16;
            // The type list sits 28 bytes into the map, and the name list offset equals the map
            // length, so no names follow.
            Put(fork, mapAt + 24, 28, 2); Put(fork, mapAt + 26, (uint)(fork.Length - mapAt), 2);
            // As in the resource fork format, counts are stored minus one: this 1 means two types,
            // and the TEXT entry's 1 means two resources.
            Put(fork, types, 1, 2);
            Put(fork, types + 2, MacCodec.StringToCode("TEXT"), 4); Put(fork, types + 6, 1, 2); Put(fork, types + 8, (uint)(refs - types), 2);
            Put(fork, types + 10, MacCodec.StringToCode("ICN#"), 4); Put(fork, types + 14, 0, 2); Put(fork, types + 16, (uint)(refs + 24 - types), 2);
            ushort[] ids = { 128, 129, 1 };
            for (int i = 0; i < 3; i++) {
                // Each reference holds the id, 0xffff for no name, then a 4-byte word whose top
                // byte (attributes) is zero and whose low three bytes are the data offset.
                Put(fork, refs + 12 * i, ids[i], 2); Put(fork, refs + 12 * i + 2, 0xffff, 2); Put(fork, refs + 12 * i + 4, (uint)offsets[i], 4);
            }

            var parser = new ResourceForkParser();
            parser.Load(new MacCodec(new MemoryStream(fork)));
            Assert.True(parser.Validate());
            uint[] typeOf = { MacCodec.StringToCode("TEXT"), MacCodec.StringToCode("TEXT"), MacCodec.StringToCode("ICN#") };
            for (int i = 0; i < 3; i++) {
                // The returned offset points into the whole fork, past the length word, so the
                // text reads straight from the array; e.g. "second!" is at 29 with length 7.
                parser.FindResource(typeOf[i], ids[i], out int offset, out int length);
                Assert.Equal(data[i], System.Text.Encoding.ASCII.GetString(fork, offset, length));
            }
            // An id that is absent under a known type gives a length of zero.
            parser.FindResource(typeOf[0], 130, out int _, out int missing);
            Assert.Equal(0, missing);
        }
    }
}
