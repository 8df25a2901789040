using System;
using System.Runtime.Serialization.Json;

using alroVel.Route;

namespace alroVel.Route
{
	/// <summary>
	/// Filter set for a route search. Each From/To pair bounds a range of one quantity. The
	/// south-west and north-east corners bound the search area. Rating is documented as 0-100 and
	/// CategoryId uses the listed codes. Neither is range-checked here, so the setters accept any
	/// value.
	/// </summary>
	public class dravivioRouteManagerFindRequest 
	{
		/// <summary>
		/// If request does not any maximalslope
		/// </summary>
		public const float DEFAULT_MAX_SLOPE_VALUE = 20;

		/// <summary>
		/// Gets the category identifier.
		/// 1 = road, 2 = MTB, 3 = Trekking, 4 = MX, 99 = Other 
		/// </summary>
		/// <value>The category identifier.</value>
		public Int32 CategoryId { get; set; }

		/// <summary>
		/// Gets the maximal slope to.
		/// </summary>
		/// <value>The maximal slope to.</value>
		public float MaximalSlopeTo { get; set; }

		/// <summary>
		/// Gets the maximal slope from.
		/// </summary>
		/// <value>The maximal slope from.</value>
		public float MaximalSlopeFrom { get; set; }

		/// <summary>
		/// Gets the average slope to.
		/// </summary>
		/// <value>The average slope to.</value>
		public float AverageSlopeTo { get; set; }

		/// <summary>
		/// Gets the average slope from.
		/// </summary>
		/// <value>The average slope from.</value>
		public float AverageSlopeFrom { get; set; }

		/// <summary>
		/// Gets the south west longitude.
		/// </summary>
		/// <value>The south west longitude.</value>
		public double SouthWestLongitude { get; set; }

		/// <summary>
		/// Gets the south west latitude.
		/// </summary>
		/// <value>The south west latitude.</value>
		public double SouthWestLatitude { get; set; }

		/// <summary>
		/// Gets the north east longitude.
		/// </summary>
		/// <value>The north east longitude.</value>
		public double NorthEastLongitude { get; set; }

		/// <summary>
		/// Gets the north east latitude.
		/// </summary>
		/// <value>The north east latitude.</value>
		public double NorthEastLatitude { get; set; }

		/// <summary>
		/// Gets the rating. 0-100
		/// </summary>
		/// <value>The rating.</value>
		public Int32 Rating { get; set; }

		/// <summary>
		/// Gets the climb to.
		/// </summary>
		/// <value>The climb to.</value>
		public float ClimbTo { get; set; }

		/// <summary>
		/// Gets the climb from.
		/// </summary>
		/// <value>The climb from.</value>
		public float ClimbFrom { get; set; }

		/// <summary>
		/// Gets the length to.
		/// </summary>
		/// <value>The length to.</value>
		public float LengthTo { get; set; }

		/// <summary>
		/// Gets the length from.
		/// </summary>
		/// <value>The length from.</value>
		public float LengthFrom { get; set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="alroVel.Route.dravivioRouteManagerFindRequest"/> certificated.
		/// </summary>
		/// <value><c>true</c> if certificated; otherwise, <c>false</c>.</value>
		public Boolean Certificated { get; set; }

		/// <summary>
		/// Allow only video holding routes
		/// </summary>
		/// <value><c>true</c> if video; otherwise, <c>false</c>.</value>
		public Boolean Video { get; set; }

		/// <summary>
		/// Gets the country code.
		/// </summary>
		/// <value>The country code.</value>
		public String CountryCode { get; set; }

		/// <summary>
		/// Gets the owner.
		/// </summary>
		/// <value>The owner.</value>
		public String Owner{ get; set; }

		/// <summary>
		/// Gets the name.
		/// </summary>
		/// <value>The name.</value>
		public String Name { get; set; }

		/// <summary>
		/// Assigns nothing, so every property keeps its type default of 0, false or null.
		/// MaximalSlopeTo therefore starts at 0, and DEFAULT_MAX_SLOPE_VALUE is not applied in this
		/// class.
		/// </summary>
		public dravivioRouteManagerFindRequest()
		{
		}
	}
}
