using System;
using System.Collections.Generic;
using alroVel.Api;
using alroVel.User;
using Newtonsoft.Json.Linq;

namespace alroVel.Route.RouteRecords
{
	/// <summary>
	/// A page of a route's records, as the filter selects and sorts them; without a sort, the
	/// fastest first.
	/// </summary>
	public class dravivioApiOperationGetRouteRecords : dravivioApiOperation<IList<dravivioRouteRecord>>
	{
		/// <summary>
		/// Which records, in which order.
		/// </summary>
		public class Filter
		{
			/// <summary>
			/// Part of the rider's name (any case); null: every rider.
			/// </summary>
			public string UserName { get; set; }

			/// <summary>
			/// By the rider's name: true A to Z, false Z to A; null: not by the name.
			/// </summary>
			public bool? SortUserName { get; set; }

			/// <summary>
			/// By the ride's duration: true the fastest first, false the slowest first.
			/// </summary>
			public bool? SortDuration { get; set; }

			/// <summary>
			/// Takes the values of the other filter.
			/// </summary>
			public void Update( Filter filter )
			{
				UserName = filter.UserName;
				SortUserName = filter.SortUserName;
				SortDuration = filter.SortDuration;
			}

			public override bool Equals( object obj )
			{
				Filter filter = obj as Filter;
				return filter != null && filter.UserName == UserName && filter.SortUserName == SortUserName && filter.SortDuration == SortDuration;
			}

			public override int GetHashCode()
			{
				return HashCode.Combine( UserName, SortUserName, SortDuration );
			}
		}

		private readonly int routeId;
		private readonly Filter filter;
		private readonly int start;
		private readonly int count;

		public dravivioApiOperationGetRouteRecords( dravivioUser user, int routeId, Filter filter, int start, int count )
			: base( user )
		{
			this.routeId = routeId;
			this.filter = filter;
			this.start = start;
			this.count = count;
		}

		protected override string MethodUri => "/route/records";

		protected override void SetUpParameters()
		{
			parameters.Add( new QueryParameter( "routeid", dravivioJsonConvertor.Format( routeId ) ) );
			parameters.Add( new QueryParameter( "start", dravivioJsonConvertor.Format( start ) ) );
			parameters.Add( new QueryParameter( "count", dravivioJsonConvertor.Format( count ) ) );
			if ( filter.UserName != null )
				parameters.Add( new QueryParameter( "username", filter.UserName ) );
			if ( filter.SortUserName.HasValue )
				parameters.Add( new QueryParameter( "sortusername", dravivioJsonConvertor.Format( filter.SortUserName.Value ) ) );
			if ( filter.SortDuration.HasValue )
				parameters.Add( new QueryParameter( "sortduration", dravivioJsonConvertor.Format( filter.SortDuration.Value ) ) );
		}

		protected override IList<dravivioRouteRecord> ParseResult( JToken json )
		{
			return json.ToObject<List<dravivioRouteRecord>>();
		}
	}
}
