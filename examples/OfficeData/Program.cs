using System;
using QuasaRoOfficeData;

// Example of part 004: the album tree and images that the image bank hands to its Office add-in.
class Program {
    static void Main() {
        ExternAlbumDataList albums = new ExternAlbumDataList();
        albums.Add(new ExternAlbumData(1, "Photos", 0));
        albums.Add(new ExternAlbumData(2, "Press", 1));
        ExternImageDataList images = new ExternImageDataList();
        ExternImageData logo = new ExternImageData(42, "logo");
        logo.ConversionFormats = new ExternConversioFormatData[] { new ExternConversioFormatData(1, "Thumbnail") };
        images.Add(logo);
        for (int i = 0; i < albums.Count; i++)
            Console.WriteLine("album {0} '{1}' in {2}", albums[i].Id, albums[i].AlbumName, albums[i].ParentAlbumId);
        ExternImageData found = images.GetById(42);
        // Index 0 needs the one conversion format given to logo above.
        Console.WriteLine("image {0} '{1}' as {2}", found.Id, found.Filename, found.ConversionFormats[0].TranslatedName);
        // Album 2 was added with parent 1, so the outer lookup asks for Photos; a null from either
        // GetById would throw here.
        Console.WriteLine("parent of album 2: {0}", albums.GetById(albums.GetById(2).ParentAlbumId).AlbumName);
    }
}
