using System;
using alroVel.Synchronization;
using alroVel.Api;
using alroVel.Device;

namespace alroVel.Trial
{
	public class dravivioTrialInfoSynchronizator : dravivioSynchronizer
	{
		private dravivioApiOperationGetTrialPeriod opGetTrial;

		private dravivioTrialInfo _trial;

		public dravivioTrialInfoSynchronizator(dravivioTrialInfo trial) :
			base(trial)
		{
			_trial = trial;
		}

		/// <summary>
		/// Metodi, jolla siivotaan kaikki attribuutin allocoidut olennaiset omaisuudet
		/// </summary>
		protected override void DeallocOperations()
		{
			// Detaching the handler and clearing opGetTrial makes SynchronizationRunning false.
			if (opGetTrial != null)
			{
				opGetTrial.onFinish -= opGetTrial_onFinish;
				opGetTrial = null;
			}
		}
	
		/// <summary>
		/// Are we actually syncronizing something ????
		/// </summary>
		/// <value><c>true</c> if syncronization running; otherwise, <c>false</c>.</value>
		public override Boolean SynchronizationRunning
		{
			get
			{
				return opGetTrial != null;
			}
		}

		private void opGetTrial_onFinish(dravivioApiOperation op)
		{
			// Check for the fault
			if (!op.Success)
			{
				// On failure the remaining days stay as they were, and nothing is saved.
				SynchronizationFail();
				return;
			}
			
			// Use new times
			_trial.UpdateNow((double)opGetTrial.Result);
			_trial.SaveWithoutSynchronization();
			
			SynchronizationSucceed();
		}

		public override Boolean Synchronize()
		{
			// base says that there is no reason to do it
			if (!base.Synchronize())
				return false;

			// create and start operations	
			opGetTrial = new dravivioApiOperationGetTrialPeriod(dravivioHwFingerPrint.FingerPrint());
			// The handler is attached before Start so a fast finish is not missed.
			opGetTrial.onFinish += opGetTrial_onFinish;
			opGetTrial.Start();

			return true;
		}
	}
}
