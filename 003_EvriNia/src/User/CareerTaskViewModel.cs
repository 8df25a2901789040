/*
 * Presents one user career task for display and starts the action it points to. The icon, name,
 * description and progress are recomputed on every read from the task's Type, with no caching.
 * Open switches on the same Type and either publishes a main-navigation message through the event
 * aggregator or starts a pretraining starter. The task's Value means different things by type: an
 * id for routes and workouts, a target count for multi-tasks, and a metric length for power
 * challenges.
 */
using System.Windows.Media;
using System.Text.RegularExpressions;
using alroVel;
using alroVel.User;
using EvriNia.Challenges;
using EvriNia.Helper;
using EvriNia.Main;
using EvriNia.OtherRides;
using EvriNia.Routes.PreTraining;
using EvriNia.Workouts;
using Caliburn.Micro;

namespace EvriNia.User
{
	public class CareerTaskViewModel
	{
		static readonly Regex VALUE_PLACEHOLDER = new Regex(@"@@value\b"); 

		dravivioUserCareerTask _task;
		/// <summary>
		/// Each Open on a route or workout task replaces the starter held here.
		/// </summary>
		PretrainingRouteStarter _routeStarter;
		PretrainingWorkoutStarter _workoutStarter;
		readonly dravivioUser.dravivioUserUnitSystem _unitSystem;

		readonly IEventAggregator _messenger;

		public CareerTaskViewModel(dravivioUserCareerTask task, dravivioUser.dravivioUserUnitSystem unitSystem, IEventAggregator messenger)
		{
			_task = task;
			_messenger = messenger;
			_unitSystem = unitSystem;
		}

		public dravivioUserCareerTask Task => _task;

		public PathGeometry TypeIconData => UIHelper.GetResource<PathGeometry>(TypeToIconName());

		public string Name => TypeToName();

		public string Description => TypeDescription();

		/// <summary>
		/// With UserValue 3 and Value 10 this yields "3 / 10". Single or finished tasks return
		/// null.
		/// </summary>
		public string Progress => _task.IsMultiTask && !_task.IsFinished? _task.UserValue + " / " + _task.Value : null;

		public void Open()
		{
			// ChallengePower and any other type not listed do nothing when opened.
			switch (_task.Type)
			{
				case dravivioUserCareerTaskType.FtpTest:
					ShowFtpTest();
					break;
				case dravivioUserCareerTaskType.Route:
					ShowRoutePretraining(_task.Value);
					break;
				case dravivioUserCareerTaskType.Workout:
					ShowWorkoutPretraining(_task.Value);
					break;
				case dravivioUserCareerTaskType.ChallengeDistance:
				case dravivioUserCareerTaskType.ChallengeDistanceTotal:
					ShowChallenges();
					break;
			}
		}

		string TypeToIconName()
		{
			switch (_task.Type)
			{
				case dravivioUserCareerTaskType.FtpTest:
					return "vt_ftp";
				case dravivioUserCareerTaskType.Route:
					return "vt_terrain";
				case dravivioUserCareerTaskType.Workout:
					return "vt_chart";
				case dravivioUserCareerTaskType.ChallengeDistance:
				case dravivioUserCareerTaskType.ChallengeDistanceTotal:
					return "materialdesign_shield";
				case dravivioUserCareerTaskType.ChallengePower:
					return "vt_ascend";
				default:
					return "materialdesign_star";
			}
		}

		string TypeToName()
		{
			switch (_task.Type)
			{
				case dravivioUserCareerTaskType.FtpTest:
					return Resources.txtTaskFTP_Test;
				case dravivioUserCareerTaskType.Route:
					return Resources.txtTaskRoute;
				case dravivioUserCareerTaskType.Workout:
					return Resources.txtTaskWorkout;
				case dravivioUserCareerTaskType.ChallengeDistance:
				case dravivioUserCareerTaskType.ChallengeDistanceTotal:
					return Resources.txtTaskChallenge;

				// ChallengePower also lands here, so it has an icon but no name.
				default:
					return null;
			}
		}

		string TypeDescription()
		{
			switch (_task.Type)
			{
				case dravivioUserCareerTaskType.ChallengePower:
					return AscendDescription();
				default:
					return _task.Description;
			}
		}

		string AscendDescription()
		{
			var desc = _task.Description;
			var value = _task.Value;

			// Value is treated as metres and converted to the user's unit system. Ceiling rounds
			// any fraction up, so 1640.2 shows as 1641.
			value = (int)System.Math.Ceiling(UnitHelper.ConvertUnitFromMetric(UnitHelper.Quantity.LengthM, value, _unitSystem));

			// A null description stays null, so nothing is shown.
			if (desc != null)
				desc = VALUE_PLACEHOLDER.Replace(desc, value + UnitHelper.GetUnitSymbol(UnitHelper.Quantity.LengthM, _unitSystem));

			return desc;
		}

		void ShowFtpTest()
		{
			MainNavigate(new FtpTestView());
		}

		void ShowChallenges()
		{
			MainNavigate(new ChallengesView());
		}

		void ShowRoutePretraining(int id)
		{
			_routeStarter = new PretrainingRouteStarter();
			_routeStarter.Start(id);
		}

		void ShowWorkoutPretraining(int id)
		{
			_workoutStarter = new PretrainingWorkoutStarter();
			_workoutStarter.Start(id);
		}

		void MainNavigate(System.Windows.FrameworkElement content)
		{
			_messenger.PublishOnUIThread(new MainNavigateMessage(content));
		}
	}
}
