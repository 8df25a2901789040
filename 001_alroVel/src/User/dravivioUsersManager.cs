using System.Threading.Tasks;
using alroVel.Activity;
using alroVel.Api;

namespace alroVel.User
{
	/// <summary>
	/// Signs the user in and out. The signed-in user is the backend's LoggedUser, stored in the
	/// user's data folder and updated from the backend's profile at each sign-in; the user's
	/// activities are synchronized then.
	/// </summary>
	public class dravivioUsersManager
	{
		private readonly dravivioApplicationBackend backend;

		public dravivioUsersManager( dravivioApplicationBackend backend )
		{
			this.backend = backend;
		}

		/// <summary>
		/// Null while nobody is signed in.
		/// </summary>
		public dravivioUser LoggedUser
		{
			get { return backend.LoggedUser; }
		}

		/// <summary>
		/// The signed-in user's activities; null while nobody is signed in.
		/// </summary>
		public dravivioActivityManager ActivityManager { get; private set; }

		/// <summary>
		/// False when the backend refuses the name and password or can't be reached.
		/// </summary>
		public async Task<bool> SignIn( string userName, string password )
		{
			dravivioApiOperationLogin op = new dravivioApiOperationLogin( userName, password );
			await op.Start();
			if ( op.Success )
				SetLoggedUser( op.Result );
			return op.Success;
		}

		/// <summary>
		/// Signs in with the session of an earlier sign-in: the backend checks it and sends the
		/// profile. False when it refuses the session or can't be reached.
		/// </summary>
		public async Task<bool> Resume( string session )
		{
			dravivioApiOperationGetUser op = new dravivioApiOperationGetUser( new dravivioUser() { Session = session } );
			await op.Start();
			if ( op.Success )
			{
				op.Result.Session = session;
				SetLoggedUser( op.Result );
			}
			return op.Success;
		}

		public void SignOut()
		{
			backend.LoggedUser = null;
			ActivityManager = null;
		}

		/// <summary>
		/// The signed-in user's career tasks with the user's progress; null when the backend can't
		/// say.
		/// </summary>
		public async Task<dravivioUserCareerTask[]> GetCareerTasks()
		{
			dravivioApiOperationGetCareerTasks op = new dravivioApiOperationGetCareerTasks( LoggedUser );
			await op.Start();
			return op.Result;
		}

		private void SetLoggedUser( dravivioUser downloaded )
		{
			dravivioUser user = dravivioUser.Load( downloaded.Id );
			if ( user == null )
				user = downloaded;
			else
			{
				user.Update( downloaded );
				user.Session = downloaded.Session;
			}
			user.Save();
			backend.LoggedUser = user;
			ActivityManager = new dravivioActivityFileBasedManager( user );
			ActivityManager.ActivityInfos.Synchronize();
		}
	}
}
