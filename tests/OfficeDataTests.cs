/*
 * Tests the extern album, image and conversion-format lists: adding, inserting and removing,
 * finding items by id and index, and rejecting bad input. Lookups are checked both on the typed
 * lists and through the base ExternDataList. Null items, objects of a foreign type and items not
 * in the list must raise ArgumentException. A failed call must leave the list unchanged.
 */
using System;
using QuasaRoOfficeData;
using Xunit;

namespace Tests {
    public class OfficeDataTests {
        [Fact]
        public void AlbumListAddsTypedAndFindsById() {
            ExternAlbumDataList albums = new ExternAlbumDataList();
            ExternAlbumData root = new ExternAlbumData(1, "Root", 0);
            ExternAlbumData press = new ExternAlbumData(7, "Press", 1);
            // Add returns the new index. The Insert at 0 then shifts root to index 1.
            Assert.Equal(0, albums.Add(root));
            albums.Insert(0, press);
            Assert.Same(press, albums.GetById(7));
            // The cast runs the base list's GetById, which must find the same object.
            Assert.Same(press, ((ExternDataList)albums).GetById(7));
            Assert.Equal(1, albums.GetById(7).ParentAlbumId);
            Assert.Equal(1, albums.GetIndex(root));
            // An absent id yields null rather than throwing.
            Assert.Null(albums.GetById(99));
            albums.Remove(press);
            Assert.Equal(-1, albums.GetIndex(press));
        }

        [Fact]
        public void ImageListFindsByIdWithConversionFormats() {
            ExternImageDataList images = new ExternImageDataList();
            ExternImageData logo = new ExternImageData(42, "logo");
            logo.ConversionFormats = new ExternConversioFormatData[] { new ExternConversioFormatData(3, "Thumbnail") };
            images.Add(new ExternImageData(41, "other"));
            images.Add(logo);
            Assert.Equal("logo", images.GetById(42).Filename);
            Assert.Equal("Thumbnail", images.GetById(42).ConversionFormats[0].TranslatedName);
            Assert.Equal(1, images.GetIndex(logo));
            Assert.Same(logo, ((ExternDataList)images).GetById(42));
            // The base list also accepts conversion formats and finds them by their own id, 3.
            ExternDataList formats = new ExternDataList();
            formats.Add(logo.ConversionFormats[0]);
            Assert.Same(logo.ConversionFormats[0], formats.GetById(3));
        }

        [Fact]
        public void ListsRefuseNullAndForeignObjectsAndAbsentItems() {
            ExternAlbumDataList albums = new ExternAlbumDataList();
            albums.Add(new ExternAlbumData(1, "Root", 0));
            Assert.Throws<ArgumentException>(() => albums.Add((ExternAlbumData)null));
            Assert.Throws<ArgumentException>(() => ((System.Collections.IList)albums).Add("text"));
            Assert.Throws<ArgumentException>(() => albums[0] = null);
            // Unlike List<T>.Remove, removing an item that is not in the list throws instead of
            // doing nothing.
            Assert.Throws<ArgumentException>(() => albums.Remove(new ExternAlbumData(2, "Other", 0)));
            // None of the refused calls above changed the list's single item.
            Assert.Equal("Root", albums[0].AlbumName);
        }
    }
}
