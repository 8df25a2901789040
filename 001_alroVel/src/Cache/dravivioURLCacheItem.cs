/*
 * Holds one cached download: a URL, a file named after the item id inside a directory, and the
 * time that file last changed. GetData returns the file's current bytes; when the file is missing
 * or older than 24 hours, it starts a download to a ".update" file, which replaces the cached file
 * on success, stamps lastChange and raises Updated. Dir is not serialised, so it must be assigned
 * after FilePath for the full path to be built.
 */
using alroVel.Downloader;
using alroVel.IO;
using log4net;
using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using alroVel;
using alroVel.Downloader;
namespace alroVel.Cache
{
	public class dravivioURLCacheItem : dravivioEventRaiser
	{
		private static readonly ILog log = dravivioLogger.GetLogger( MethodBase.GetCurrentMethod() );

		public const int CACHE_INVALIDATION_TIME_IN_HOURS = 24;
		/// <summary>
		/// 24 × 30 × 6 = 4320 hours, about 180 days.
		/// </summary>
		public const int CACHE_DELETE_TIME_IN_HOURS = CACHE_INVALIDATION_TIME_IN_HOURS * 30 * 6;

		//--------------------- serialised content

		private DirectoryInfo _dir;
		private string _filePath;
		/// <summary>
		/// Built only in the Dir setter, from _dir and _filePath; the FilePath setter does not
		/// rebuild it.
		/// </summary>
		private string _fullFilePath;

		private string url;
		private DateTime lastChange = DateTime.MinValue;
		private int id;

		//--------------------- normal save content

		private dravivioDownloaderToFile downloader = null;
		private dravivioWeakEvent<GenericValueAction<dravivioURLCacheItem>> _Updated;
		/// <summary>
		/// Time of the last download attempt; Update uses it to allow at most one attempt every 30
		/// seconds.
		/// </summary>
		private DateTime lastUpdateAttemp = DateTime.MinValue;

		public event GenericValueAction<dravivioURLCacheItem> Updated
		{
			add { _Updated += value; }
			remove { _Updated -= value; }
		}

		//---------------------

		public dravivioURLCacheItem()
		{
		}

		public dravivioURLCacheItem( int id, string url, DirectoryInfo dir )
		{
			this.id = id;
			this.url = url;
			_filePath = string.Format( "cachefile_{0}.tmp", id );
			this.Dir = dir;
			this.lastChange = DateTime.MinValue;
		}

		//------------------------------ properties

		public int ID
		{
			get { return id; }
			set { id = value; }
		}

		public DateTime LastChange
		{
			get { return lastChange; }
			set { lastChange = value; }
		}

		public string URL
		{
			get { return url; }
			set { url = value; }
		}

		public string FilePath
		{
			get { return _filePath; }
			set { _filePath = MigrateFilePath( value ); }
		}

		[XmlIgnore]
		public DirectoryInfo Dir
		{
			get { return _dir; }
			set
			{
				_dir = value;

				if ( _filePath != null )
					_fullFilePath = _dir.CreateFileName( _filePath );
			}
		}

		public bool FileExists { get { return File.Exists( _fullFilePath ); } }
		public bool ShouldBeDeleted
		{
			get
			{
				TimeSpan timeDif = DateTime.Now.Subtract( lastChange );
				double elapsedHours = timeDif.TotalHours;
				// A lastChange later than now also counts as expired.
				if ( elapsedHours < 0 || elapsedHours > CACHE_DELETE_TIME_IN_HOURS )
					return true;
				return false;
			}
		}
		public bool NeedUpdate
		{
			get
			{
				TimeSpan timeDif = DateTime.Now.Subtract( lastChange );
				double elapsedHours = timeDif.TotalHours;
				// The initial DateTime.MinValue gives a very large elapsed time, so a new item
				// always needs an update.
				if ( elapsedHours < 0 || elapsedHours > CACHE_INVALIDATION_TIME_IN_HOURS )
					return true;
				return false;
			}
		}
		//-------------------------------

		private byte[] ReadDataFromFile( FileInfo file )
		{
			if ( !file.Exists )
				return null;
			byte[] buffer = null;

			try
			{
				// The same lock(this) guards this read, the move of a downloaded file and the
				// local write, so these never overlap on one item.
				lock ( this )
				{
					using ( BinaryReader r = new BinaryReader( file.OpenRead() ) )
					{
						buffer = r.ReadBytes( (int)file.Length );
					}
				}
			}
			catch
			{
				return null;
			}
			return buffer;
		}

		public void Invalidate()
		{
			// Moves lastChange to 25 hours ago, just past the 24-hour limit, so the next GetData
			// starts a download; the item stays far below the 4320-hour deletion limit.
			lastChange = DateTime.Now.Subtract( TimeSpan.FromHours( CACHE_INVALIDATION_TIME_IN_HOURS + 1 ) );
		}

		public void Update()
		{
			// A running download blocks a second one; downloader is cleared again on success or
			// failure.
			if ( downloader != null )
				return;

			var span = DateTime.Now.Subtract( lastUpdateAttemp );
			if ( span.TotalSeconds > 0 && span.TotalSeconds < 30 )
				// limit auto upate attemps to once per 30sec
				return;

			lastUpdateAttemp = DateTime.Now;

			// Downloading to a separate ".update" file leaves the cached file readable until the
			// download completes.
			downloader = new dravivioDownloaderToFile( url, _fullFilePath + ".update", 0 );
			downloader.DownloadSuccess += downloader_DownloadSuccess;
			downloader.DownloadFailed += downloader_DownloadFailed;
			downloader.StartDownloading();
		}

		public void DeleteFile()
		{
			try
			{
				if ( File.Exists( _fullFilePath ) )
					File.Delete( _fullFilePath );
			}
			catch ( Exception e )
			{
				log.Warn( string.Format( "Error deleting cache item: {0}, exception: {1}", _filePath, e ) );
			}
		}

		private void downloader_DownloadFailed( dravivioDownloader downloadTask )
		{
			downloader = null;
		}

		private void downloader_DownloadSuccess( dravivioDownloader downloadTask )
		{
			// The old file is removed first because File.Move fails when the target exists; if the
			// move still fails, lastChange stays unchanged but Updated is raised anyway.
			DeleteFile();

			try
			{
				lock ( this )
				{
					File.Move( downloader.LocalFile.FullName, _fullFilePath );
				}
				lastChange = DateTime.Now;
			}
			catch ( Exception e )
			{
				log.Warn( string.Format( "Error moving downloaded file: {0}", _filePath ), e );
			}
			finally
			{
				downloader = null;
			}
			CallEvent( _Updated, this );
		}


		public void UpdateByLocalData( byte[] data )
		{
			// A running download is cancelled so it cannot later replace the data written here.
			if ( downloader != null )
			{
				downloader.CancelDownload();
				downloader = null;
			}

			FileInfo fi = new FileInfo( _fullFilePath );

			lastChange = DateTime.Now;

			try
			{
				lock ( this )
				{
					using ( FileStream fs = new FileStream( _fullFilePath, FileMode.Create, FileAccess.Write, FileShare.None ) )
					{
						using ( BinaryWriter w = new BinaryWriter( fs ) )
						{
							w.Write( data );
						}
					}
				}
				// Updated is raised only after a successful write; a write failure is swallowed.
				CallEvent( _Updated, this );
			}
			catch
			{
			}
		}

		public byte[] GetData()
		{
			FileInfo file = new FileInfo( _fullFilePath );
			byte[] buffer = null;

			if ( file.Exists )
			{
				buffer = ReadDataFromFile( file );
				// Stale bytes are still returned while the refresh runs in the background; a
				// missing file returns null.
				if ( NeedUpdate )
					Update();
			}
			else
				Update();

			return buffer;
		}

		//===============  migration code (to v5.0.0)

		[OldCode("5.0.0")]
		private string MigrateFilePath( string path )
		{
			// A rooted path is cut down to its file name, so "C:\cache\cachefile_3.tmp" becomes
			// "cachefile_3.tmp".
			if ( Path.IsPathRooted( path ) )
				path = Path.GetFileName( path );
			return path;
		}
	}
}
