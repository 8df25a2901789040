using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Api;

namespace alroVel.Challenge
{
    /// <summary>
    /// The signed-in user's challenges from the backend, with the user's progress.
    /// </summary>
    public class dravivioChallengeManager
    {
        private readonly dravivioApplicationBackend backend;

        public dravivioChallengeManager(dravivioApplicationBackend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// Null when the backend can't say.
        /// </summary>
        public async Task<IList<dravivioChallenge>> GetChallenges()
        {
            dravivioApiOperationGetChallenges op = new dravivioApiOperationGetChallenges(backend.LoggedUser);
            await op.Start();
            return op.Result;
        }

        /// <summary>
        /// The challenge with that id (a notification's value); null when the backend can't say
        /// or has none with that id.
        /// </summary>
        public async Task<dravivioChallenge> GetChallenge(int id)
        {
            return (await GetChallenges())?.FirstOrDefault(c => c.Id == id);
        }
    }
}
