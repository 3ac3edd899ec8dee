using UnityEngine;

namespace Async
{
	public enum TaskState
	{
		Created,
		Complete
	}

	/// <summary>
	/// Lets a caller wait, inside a routine, for a task to start or to end.
	/// </summary>
	public interface AsyncFeedback
	{
		YieldInstruction WaitForStart();
		YieldInstruction WaitForComplete();
	}

	/// <summary>
	/// Status of a job added to a Worker.
	/// </summary>
	public interface Task : AsyncFeedback
	{
		float Progress { get; }
		bool IsComplete { get; }
		bool Success { get; }
		string Error { get; }
		TaskState State { get; }
	}

	/// <summary>
	/// What a running job may do to its task.
	/// </summary>
	public interface TaskCompleter
	{
		void Update(float progress);
		void Resolve();
		void Reject(string reason);
	}
}
