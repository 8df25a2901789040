using Caliburn.Micro;

namespace EvriNia.Main
{
    /// <summary>
    /// The main menu (MenuView): each item navigates to its screen.
    /// </summary>
    public class MenuViewModel : PropertyChangedBase
    {
        public void Dashboard()
        {
        }

        public void Career()
        {
        }

        public void AllRoutes()
        {
        }

        public void RoutesDownloaded()
        {
        }

        public void RoutesCreated()
        {
        }

        public void AllWorkouts()
        {
        }

        public void ImportWorkout()
        {
        }

        public void TrainingPeaksWOD()
        {
        }

        public void FreeRide()
        {
        }

        public void FtpTest()
        {
        }

        public void Challenges()
        {
        }

        public void Activities()
        {
        }

        public void Settings()
        {
        }

        public void Logout()
        {
        }
    }
}
