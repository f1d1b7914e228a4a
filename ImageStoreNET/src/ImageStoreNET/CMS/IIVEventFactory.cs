/*
 * Declares the hooks through which the data layer raises file and album events, each given an
 * IVDataEventArgs. DataFactory calls AfterAddFile, AfterUpdateFile, NewAlbum and UpdateAlbum right
 * after the matching database writes succeed.
 */
using ImageStoreNET.Developer;

namespace ImageStoreNET.CMS
{
    /// <summary>
    /// Raises the Developer API's data events (see QuasaRo.EPiServer5.EventFactoryImpl); reached
    /// through DataFactory.Instance.IEventFactory.
    /// </summary>
    public interface IIVEventFactory
    {
        void DeleteFile(IVDataEventArgs eventArgs);
        void UploadFile(IVDataEventArgs eventArgs);
        void BeforeAddFile(IVDataEventArgs eventArgs);
        void AfterAddFile(IVDataEventArgs eventArgs);
        void BeforeUpdateFile(IVDataEventArgs eventArgs);
        void AfterUpdateFile(IVDataEventArgs eventArgs);
        void DelteAlbum(IVDataEventArgs eventArgs);
        void NewAlbum(IVDataEventArgs eventArgs);
        void UpdateAlbum(IVDataEventArgs eventArgs);
        void BeforeInsertFile(IVDataEventArgs eventArgs);
    }
}
