using ImageStoreNET.CMS;
using ImageStoreNET.CMS.Data;
using ImageStoreNET.Developer;

namespace QuasaRo.EPiServer5
{
	/// <summary>
	/// Wrapper around calls to IVEvents
	/// </summary>
	public class EventFactoryImpl : IIVEventFactory
	{
		/// <summary>
		/// Wrapper around OnDeleteFileEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void DeleteFile(IVDataEventArgs eventArgs)
		{
			// Each method passes the arguments straight to the matching static IVDataFactory event
			// raiser and does nothing else.
			IVDataFactory.OnDeleteFileEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnUploadFileEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void UploadFile(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnUploadFileEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnBeforeAddFileEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void BeforeAddFile(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnBeforeAddFileEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnAfterAddFileEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void AfterAddFile(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnAfterAddFileEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnBeforeUpdateFileEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void BeforeUpdateFile(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnBeforeUpdateFileEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnAfterUpdateFileEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void AfterUpdateFile(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnAfterUpdateFileEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnDeleteAlbumEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void DelteAlbum(IVDataEventArgs eventArgs)
		{
			// The name is spelled "DelteAlbum", and the interface member uses that exact spelling.
			IVDataFactory.OnDeleteAlbumEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnNewAlbumEvent
		/// </summary>
		/// <param name="eventArgs"></param>		
		public void NewAlbum(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnNewAlbumEvent(eventArgs);
		}

		/// <summary>
		/// Wrapper around OnUpdateAlbumEvent
		/// </summary>
		/// <param name="eventArgs"></param>
		public void UpdateAlbum(IVDataEventArgs eventArgs)
		{
			IVDataFactory.OnUpdateAlbumEvent(eventArgs);
		}

        /// <summary>
        /// This forwards to OnBeforeInsertFile, which does not have the "Event" suffix the other
        /// raisers use.
        /// </summary>
        public void BeforeInsertFile(IVDataEventArgs eventArgs)
        {
            IVDataFactory.OnBeforeInsertFile(eventArgs);
        }
	}
}
