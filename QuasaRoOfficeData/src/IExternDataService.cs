/*
 * Declares fetching one album or image by id, all albums, and one album's images.
 */
namespace QuasaRoOfficeData
{
	public interface IExternDataService
	{             
        ExternAlbumData GetAlbum(int albumId);

        ExternImageData GetImage(int imageId);

        ExternAlbumDataList GetAllAlbums();

        ExternImageDataList GetImagesByAlbum(int albumId);
    }
}
