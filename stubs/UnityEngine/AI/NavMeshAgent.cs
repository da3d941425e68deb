// Stand-in for UnityEngine.AI (NavMeshAgent, NavMeshHit, NavMesh). There is no baked mesh: all space is walkable
// and an agent walks straight to its destination at its speed. It moves when it is read (remainingDistance,
// velocity, desiredVelocity …), by the game time that has passed since the last read.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Destination;
        bool m_HasPath;
        float m_LastTime;
        Vector3 m_Velocity;

        public NavMeshAgent()
        {
            speed = 3.5f;
            updateRotation = true;
        }

        public float speed { get; set; }
        public float stoppingDistance { get; set; }
        public bool updateRotation { get; set; }

        public bool pathPending { get { return false; } }
        public bool isOnNavMesh { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Vector3 destination
        {
            get { return m_HasPath ? m_Destination : transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get
            {
                Step();
                return m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;
            }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                Step();
                if (!m_HasPath) return Vector3.zero;
                Vector3 toTarget = m_Destination - transform.position;
                return toTarget.magnitude > stoppingDistance ? toTarget.normalized * speed : Vector3.zero;
            }
        }

        public Vector3 velocity
        {
            get { Step(); return m_Velocity; }
            set { Step(); m_Velocity = value; }
        }

        public bool SetDestination(Vector3 target)
        {
            Step();
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        public void ResetPath()
        {
            Step();
            m_HasPath = false;
            m_Velocity = Vector3.zero;
        }

        void Step()
        {
            float now = Time.time;
            float dt = now - m_LastTime;
            m_LastTime = now;
            if (!isOnNavMesh || !m_HasPath || dt <= 0f) return;
            Vector3 from = transform.position;
            Vector3 to = Vector3.MoveTowards(from, m_Destination, speed * dt);
            transform.position = to;
            m_Velocity = (to - from) / dt;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public static class NavMesh
    {
        // All space is walkable: the point itself is the nearest point on the mesh.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            return true;
        }
    }
}
