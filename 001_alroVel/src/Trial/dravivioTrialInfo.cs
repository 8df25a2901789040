using System;
using System.Xml.Serialization;
using System.Threading.Tasks;

using alroVel.Api;
using alroVel.Device;
using alroVel.IO;
using alroVel.Synchronization;

namespace alroVel.Trial
{
	public class dravivioTrialInfo : dravivioSynchronizationObject, dravivioISaveCheck
	{
		/// <summary>
		/// Both periods are in seconds. 600 s is ten minutes, and SYNC_PERIOD's 86400 s is one day.
		/// </summary>
		public const double UPDATE_PERIOD = 60.0 * 10; // update time every ten minutes
		public const double SYNC_PERIOD = 60.0 * 60.0 * 24;

		/// <summary>
		/// Viimeisin timestemppi verifointiin online
		/// </summary>
		/// <value>The last verification.</value>
		public DateTime LastVerification { get; set; } = LastVerificationNow;

		/// <summary>
		/// Fractional days, reduced by elapsed time in UpdateNow().
		/// </summary>
		private double _remainingDays;

		/// <summary>
		/// Fixed at one day and excluded from XML.
		/// </summary>
		[XmlIgnore]
		public override TimeSpan SynchronizationPeriod { get; } = TimeSpan.FromSeconds(SYNC_PERIOD);

		/// <summary>
		/// Constructor
		/// </summary>
		public dravivioTrialInfo(String deviceId)
		{
			DeviceId = deviceId;
		}

		public dravivioTrialInfo() { }

		/// <summary>
		/// Is valid trial
		/// </summary>
		public Boolean IsValid
		{
			get
			{
				return RemainingDays > 0;
			}
		}

		/// <summary>
		/// Its long trial (paid month)
		/// </summary>
		public Boolean IsLong
		{
			get
			{
				// More than 14 remaining days counts as long.
				return RemainingDays > 14;// paljon, kuin pelkkä trial 
			}
		}

		/// <summary>
		/// Jäljellä olevat trial-päivät
		/// </summary>
		public Double RemainingDays
		{
			get
			{
				return _remainingDays;
			}

			set
			{
				// Returns early when the value is unchanged. Otherwise IsValid and IsLong are
				// notified too, since both derive from this value.
				if (_remainingDays == value)
					return;

				_remainingDays = value;
				OnPropertyChanged(nameof(RemainingDays));
				OnPropertyChanged(nameof(IsValid));
				OnPropertyChanged(nameof(IsLong));
			}
		}

		/// <summary>
		/// The check hash WITHOUT used to store app
		/// </summary>
		/// <value>The check hash.</value>
		[dravivioSynchronizationMark(false)]
		public String CheckHash { get; set; }

		/// <summary>
		/// Device id used
		/// </summary>
		/// <value>The device identifier.</value>
		[dravivioSynchronizationMark(false)]
		public String DeviceId { get; set; }

		/// <summary>
		/// Returns the current UTC timestamp
		/// </summary>
		/// <value>The last verification now.</value>
		private static DateTime LastVerificationNow
		{
			get
			{
				return DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Update this object with loaded information
		/// </summary>
		/// <param name="loaded">Loaded.</param>
		public void Update(dravivioTrialInfo loaded)
		{
			// An earlier or equal loaded timestamp is kept, so the next countdown subtracts time
			// since it. A later one is treated as future and replaced with now.
			if (loaded.LastVerification <= LastVerification)
				LastVerification = loaded.LastVerification;
			else
			{
				dravivioLogger.GetLogger(this).Warn("Update loaded.LastVerification in the future");
				LastVerification = LastVerificationNow;
			}

			RemainingDays = loaded.RemainingDays;
		}

		/// <summary>
		/// Update this object with new Remaning time using current temestamp
		/// </summary>
		/// <param name="remainingDays">Remaining days.</param>
		public void UpdateNow(double remainingDays)
		{
			LastVerification = LastVerificationNow;
			RemainingDays = remainingDays;
		}

		private void UpdateNow()
		{
			Double remainingDays = RemainingDays;
			DateTime now = LastVerificationNow;
			// Despite the name, this holds days. For example, 36 hours since the last verification
			// subtracts 1.5.
			Double secondsElapsed = now.Subtract(LastVerification).TotalDays;

			// A backwards clock is only logged, and nothing is added back.
			if (secondsElapsed > 0) // jos kesto normaali positiivinen
				remainingDays -= secondsElapsed; // vähennetään päivioitä kelonneen ajan määrällä
			else
			if (secondsElapsed < 0) // jos kello on onnistunu hidastumaan
				dravivioLogger.GetLogger(this).Error("LastVerification in the future");

			// boundaries to 0
			if (remainingDays < 0)
				remainingDays = 0;

			// Moving LastVerification to now keeps the same interval from being subtracted twice.
			LastVerification = now;
			RemainingDays = remainingDays;
		}

		/// <summary>
		/// Täytä toimintakausi ilmaisella alennuskoodilla
		/// </summary>
		/// <returns>The voucher.</returns>
		/// <param name="voucher">Voucher.</param>
		public async Task ApplyVoucher(String voucher)
		{
			dravivioApiOperationVoucher opVoucher = new dravivioApiOperationVoucher(dravivioHwFingerPrint.FingerPrint(), voucher);

			await opVoucher.Start();
			// Throws before any state change, so a failed voucher leaves the trial untouched.
			opVoucher.ThrowExceptionIfError();

			// Validate saadun trial infon, mitä tuli 
			UpdateNow((double)opVoucher.Result);

			// Persists locally without starting a synchronization.
			SaveWithoutSynchronization();
		}

		//Executor that updates to Network
		protected override void CreateSynchronizer()
		{
			if (_synchronizer == null)
				_synchronizer = new dravivioTrialInfoSynchronizator(this);
		}

		protected override bool ShouldSynchronizeSelf()
		{
			Double secondsElapsed = DateTime.UtcNow.Subtract(LastVerification).TotalSeconds;
		   
			// Counts down when more than 600 s have passed or the clock went backwards. A
			// backwards clock only resets LastVerification.
			if ((secondsElapsed < 0) || (secondsElapsed > UPDATE_PERIOD))
			{
				UpdateNow();
				SaveWithoutSynchronization();
			}

			return base.ShouldSynchronizeSelf();
		}
	}
}
