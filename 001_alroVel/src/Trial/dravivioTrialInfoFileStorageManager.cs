using alroVel.IO;
using System.IO;
using alroVel.Device;
using log4net;

namespace alroVel.Trial
{
	/// <summary>
	/// Trial info class for storing filestorage
	/// </summary>
	public class dravivioTrialInfoFileStorageManager : dravivioSimpleStorageManager<dravivioTrialInfo>
	{
		dravivioTrialInfo _trial;

		FileInfo _saveFile;

		public dravivioTrialInfoFileStorageManager()
		{
			// DeviceId is the hardware fingerprint, and loaded files with another one are
			// rejected.
			_trial = new dravivioTrialInfo(dravivioHwFingerPrint.FingerPrint());
			
			// load saving file
			DirectoryInfo dir = dravivioApplicationBackendConfig.DataDir;
			_saveFile = dir.CreateFileInfo("Trial.xml");

			// listen changes so it will be saved
			this._trial.onSave += Trial_onSave;
		}

		public dravivioTrialInfo Trial
		{
			get
			{
				return _trial;
			}
		}

		private void Trial_onSave(dravivioIStorable storageObject)
		{
			SaveToStorage();
		}

		public void LoadFromStorage()
		{
			dravivioTrialInfo loaded = dravivioFileLoader<dravivioTrialInfo>.LoadFromFile(_saveFile);
			// With nothing loaded, the trial keeps its defaults, including zero remaining days.
			if (loaded == null)
				return;

			// Check that device id is what it was
			if (loaded.DeviceId != this._trial.DeviceId)
			{
				// A file from another device is logged and ignored.
				dravivioFileLoader.LogCopyProtection(this._saveFile, false);
				return;
			}

			this._trial.Update(loaded);
		}

		public void SaveToStorage()
		{
			dravivioFileLoader<dravivioTrialInfo>.SaveToFile(_saveFile, _trial);
		}
	}
}
