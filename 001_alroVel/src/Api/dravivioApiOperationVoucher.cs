using Newtonsoft.Json.Linq;

namespace alroVel.Api
{
	/// <summary>
	/// Applies a voucher to the machine's trial; the result is the days left after it.
	/// </summary>
	public class dravivioApiOperationVoucher : dravivioApiOperationGetTrialPeriod
	{
		private readonly string voucher;

		public dravivioApiOperationVoucher( string hwId, string voucher )
			: base( hwId )
		{
			this.voucher = voucher;
		}

		protected override string MethodUri => "/trial/voucher";

		protected override JToken RequestBody => new JObject { [ "voucher" ] = voucher };
	}
}
