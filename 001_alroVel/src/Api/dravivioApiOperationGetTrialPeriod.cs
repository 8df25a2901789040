using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// The trial days left to the machine with the given hardware fingerprint.
	/// </summary>
	public class dravivioApiOperationGetTrialPeriod : dravivioApiOperation<double>
	{
		private readonly string hwId;

		public dravivioApiOperationGetTrialPeriod( string hwId )
			: base( null )
		{
			this.hwId = hwId;
		}

		protected override string MethodUri => "/trial/period";

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "hwid", hwId ) );
		}

		protected override double ParseResult( JObject json )
		{
			return dravivioJsonConvertor.GetDouble( json, "remainingdays" );
		}
	}
}
