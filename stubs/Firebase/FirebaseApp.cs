// Stands in for the Firebase SDK's core (Firebase.FirebaseApp, DependencyStatus): the dependency
// check answers Available at once; nothing is sent off this machine.
using System.Threading.Tasks;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        static FirebaseApp _default;

        FirebaseApp()
        {
        }

        public static FirebaseApp DefaultInstance
        {
            get { return _default ?? (_default = new FirebaseApp()); }
        }

        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            return Task.FromResult(DependencyStatus.Available);
        }
    }
}
