// Stand-in for the Unity engine: NavMeshAgent and NavMeshPath (no navigation mesh; the agent walks straight to its destination).
namespace UnityEngine.AI
{
	public sealed class NavMeshPath
	{
		internal Vector3[] points = new Vector3[0];

		public NavMeshPath()
		{
		}

		public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
	}

	public class NavMeshAgent : Behaviour
	{
		bool pathSet;
		Vector3 target;

		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8f;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float stoppingDistance { get; set; }
		public bool isStopped { get; set; }


		public Vector3 destination
		{
			get { return pathSet ? target : transform.position; }
			set { SetDestination(value); }
		}

		public float remainingDistance { get { return pathSet ? Vector3.Distance(transform.position, target) : 0f; } }

		// The path is the straight line from where the agent is to its destination; empty with no destination.
		public NavMeshPath path
		{
			get
			{
				NavMeshPath p = new NavMeshPath();
				if (pathSet)
					p.points = new[] { transform.position, target };
				return p;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			pathSet = true;
			return true;
		}

		// Clears the path; the agent also takes up moving again once it is given a destination.
		public void ResetPath()
		{
			pathSet = false;
			isStopped = false;
		}

		// Called each frame by the frame loop while the agent is enabled.
		void Update()
		{
			if (!pathSet || isStopped)
				return;
			if (remainingDistance <= stoppingDistance)
				return;
			transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);
		}
	}
}
