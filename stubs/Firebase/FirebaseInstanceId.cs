// Stands in for Firebase Instance ID (Firebase.InstanceId): an id made on this machine for the app,
// kept for the run, instead of one issued by the server.
using System;
using System.Threading.Tasks;

namespace Firebase.InstanceId
{
    public sealed class FirebaseInstanceId
    {
        static FirebaseInstanceId _instance;
        readonly string _id = Guid.NewGuid().ToString("N");

        FirebaseInstanceId()
        {
        }

        public static FirebaseInstanceId GetInstanceId(FirebaseApp app)
        {
            return _instance ?? (_instance = new FirebaseInstanceId());
        }

        public Task<string> GetIdAsync()
        {
            return Task.FromResult(_id);
        }
    }
}
