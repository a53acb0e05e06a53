// Stand-in for the Unity engine's navigation (UnityEngine.AI) on a flat, open world: every point is
// on the NavMesh and a path is the straight line to its target. A NavMeshAgent walks its path's
// corners at its speed (turning toward where it goes) and has no path once it arrives.
using System;

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, HighQualityObstacleAvoidance = 4 }

    public sealed class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        /// <summary>The world is all NavMesh, so the nearest point is the point itself.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    /// <summary>Acceleration and obstacle avoidance are kept but change nothing: it walks at full speed.</summary>
    public sealed class NavMeshAgent : Behaviour
    {
        [SerializeField] float m_Speed = 3.5f;
        [SerializeField] float m_AngularSpeed = 120;
        [SerializeField] float m_Acceleration = 8;
        [SerializeField] ObstacleAvoidanceType m_ObstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        Vector3[] m_Corners;
        int m_Next;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float angularSpeed { get { return m_AngularSpeed; } set { m_AngularSpeed = value; } }
        public float acceleration { get { return m_Acceleration; } set { m_Acceleration = value; } }
        public ObstacleAvoidanceType obstacleAvoidanceType { get { return m_ObstacleAvoidanceType; } set { m_ObstacleAvoidanceType = value; } }
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool hasPath => m_Corners != null;

        /// <summary>The path left to walk, from where the agent is now; no corners when it has none.</summary>
        public NavMeshPath path
        {
            get
            {
                if (m_Corners == null) return new NavMeshPath();
                var left = new Vector3[m_Corners.Length - m_Next + 1];
                left[0] = transform.position;
                Array.Copy(m_Corners, m_Next, left, 1, m_Corners.Length - m_Next);
                return new NavMeshPath { corners = left };
            }
        }

        bool Check(string method)
        {
            if (isOnNavMesh) return true;
            Debug.LogError("\"" + method + "\" can only be called on an active agent that has been placed on a NavMesh.");
            return false;
        }

        public void Move(Vector3 offset)
        {
            if (Check("Move")) transform.position += offset;
        }

        /// <summary>The straight line from the agent to the target.</summary>
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!Check("CalculatePath")) return false;
            path.corners = new[] { transform.position, targetPosition };
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            if (!Check("SetPath")) return false;
            ResetPath();
            if (path.corners.Length == 0) return false;
            m_Corners = (Vector3[])path.corners.Clone();
            m_Next = 0;
            return true;
        }

        public void ResetPath() => m_Corners = null;

        void OnDisable() => ResetPath();

        void Update()
        {
            if (m_Corners == null) return;
            float step = m_Speed * Time.deltaTime;
            Vector3 pos = transform.position;
            while (m_Next < m_Corners.Length)
            {
                Vector3 to = m_Corners[m_Next] - pos;
                float d = to.magnitude;
                if (d > step)
                {
                    pos += to / d * step;
                    to.y = 0;
                    if (to != Vector3.zero)
                        transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), m_AngularSpeed * Time.deltaTime);
                    break;
                }
                step -= d;
                pos = m_Corners[m_Next++];
            }
            transform.position = pos;
            if (m_Next >= m_Corners.Length) m_Corners = null;
        }
    }
}
