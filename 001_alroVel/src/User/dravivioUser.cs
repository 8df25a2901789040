using System.Collections.Generic;
using System.IO;
using System.Linq;
using alroVel.Device;
using alroVel.Device.Trainer;
using alroVel.IO;
using alroVel.Synchronization;
using alroVel.User.Bike;
using Newtonsoft.Json;

namespace alroVel.User
{
	/// <summary>
	/// A user of the program: the profile the backend keeps, stored as JSON in the user's own data
	/// folder (Users/&lt;Id&gt;), and the user's devices.
	/// </summary>
	public class dravivioUser
	{
		public enum dravivioUserUnitSystem
		{
			Metric,
			Imperial
		}

		public enum dravivioUserGender
		{
			Male,
			Female
		}

		private dravivioBike bike;
		private dravivioDeviceMainManager deviceManager;

		public dravivioUser()
		{
			Bike = new dravivioBike();
		}

		/// <summary>
		/// The session the backend gave at sign-in; the API operations send it with each request.
		/// </summary>
		[JsonIgnore]
		[dravivioSynchronizationMark( false )]
		public string Session { get; set; }

		public int Id { get; set; }
		public string UserName { get; set; }
		public string CountryCode { get; set; }
		public string AvatarURL { get; set; }
		/// <summary>
		/// kg.
		/// </summary>
		public float Weight { get; set; }
		public dravivioUserGender Gender { get; set; }
		/// <summary>
		/// Functional threshold power, W.
		/// </summary>
		public int FTP { get; set; }
		public dravivioUserUnitSystem UnitSystem { get; set; }
		public dravivioUserSubscription Subscription { get; set; } = new dravivioUserSubscription();
		public List<dravivioUserZonesSettings> ZonesSettings { get; set; } = new List<dravivioUserZonesSettings>();

		/// <summary>
		/// Kept here once stored: the backend's bike is only the first one.
		/// </summary>
		[dravivioSynchronizationMark( false )]
		public dravivioBike Bike
		{
			get { return bike; }
			set
			{
				bike = value;
				bike.Owner = this;
			}
		}

		/// <summary>
		/// The catalog id of the trainer type the user chose, kept here only; 0: none.
		/// </summary>
		[dravivioSynchronizationMark( false )]
		public int TrainerTypeId { get; set; }

		/// <summary>
		/// The catalog's trainer type the user chose; null: none (the simulator).
		/// </summary>
		[JsonIgnore]
		public dravivioTrainerType TrainerType
		{
			get { return dravivioApplicationBackend.LastInstance.TrainerManager.AllAvailableTrainerTypes.FirstOrDefault( t => t.Id == TrainerTypeId ); }
		}

		/// <summary>
		/// A user without a paid subscription.
		/// </summary>
		[JsonIgnore]
		public bool IsLimited
		{
			get { return Subscription == null || Subscription.IsFreeAccess; }
		}

		/// <summary>
		/// The user's trainer and sensors, created at the first use with the chosen trainer type;
		/// the trainers read the rider's and the bike's weights from its environment.
		/// </summary>
		[JsonIgnore]
		public dravivioDeviceMainManager DeviceManager
		{
			get
			{
				if ( deviceManager == null )
				{
					deviceManager = new dravivioDeviceMainManager();
					if ( TrainerTypeId != 0 )
						deviceManager.SelectTrainer( TrainerType );
					UpdateDeviceEnvironment();
				}
				return deviceManager;
			}
		}

		/// <summary>
		/// The user's data folder, created when missing.
		/// </summary>
		[JsonIgnore]
		public DirectoryInfo DataDir
		{
			get { return GetDataDir( Id ); }
		}

		private static DirectoryInfo GetDataDir( int id )
		{
			return dravivioApplicationBackend.CreateDataSubdir( "Users" ).CreateSubdirectory( id.ToString() );
		}

		public dravivioUserZonesSettings GetPowerZones()
		{
			return ZonesSettings.FirstOrDefault( z => z.Type == dravivioUserZonesSettings.dravivioUserZonesSettingsType.Power );
		}

		public dravivioUserZonesSettings GetHeartRateZones()
		{
			return ZonesSettings.FirstOrDefault( z => z.Type == dravivioUserZonesSettings.dravivioUserZonesSettingsType.HeartRate );
		}

		/// <summary>
		/// Takes over the backend's copy of the profile (the session and the bike stay).
		/// </summary>
		public void Update( dravivioUser downloaded )
		{
			dravivioUpdateHelper.UpdateFromObject( this, downloaded );
			UpdateDeviceEnvironment();
		}

		/// <summary>
		/// The user as stored in the data folder of the user with that id; null when there is none.
		/// </summary>
		public static dravivioUser Load( int id )
		{
			return dravivioFileLoader<dravivioUser>.LoadJsonFromFile( GetDataDir( id ).CreateFileName( "User.json" ) );
		}

		/// <summary>
		/// Keeps the trainer type (null: none) with the user and makes it the device manager's.
		/// </summary>
		public void SelectTrainer( dravivioTrainerType trainerType )
		{
			TrainerTypeId = trainerType?.Id ?? 0;
			Save();
			DeviceManager.SelectTrainer( trainerType );
		}

		public void Save()
		{
			dravivioFileLoader<dravivioUser>.SaveJsonToFile( DataDir.CreateFileName( "User.json" ), this );
		}

		internal void UpdateDeviceEnvironment()
		{
			if ( deviceManager == null )
				return;
			deviceManager.Environment.User.Weight = Weight;
			deviceManager.Environment.Bike.Weight = Bike.Weight;
		}
	}
}
