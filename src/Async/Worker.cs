/*
 * Runs queued jobs one at a time as Unity coroutines on the shared RoutineExecutor. Add wraps a
 * Job in a TaskImpl, puts it in the normal or the priority queue, and starts the handler coroutine
 * if none is running. The handler keeps taking tasks until both queues are empty, checking the
 * priority queue first on every pass. Each job gets a TaskCompleterImpl that passes progress,
 * success and failure back to its TaskImpl, and callers observe that state through the returned
 * Task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Async
{
	public class Worker
	{
		/// <summary>
		/// Actual task implementation.
		/// </summary>
		private class TaskImpl : IDisposable, AsyncFeedback, Task
		{
			/// <summary>
			/// Execute reads this, so the task must run before Dispose clears it.
			/// </summary>
			private Job _job;
			/// <summary>
			/// Set by Execute and polled by WaitForStartRoutine.
			/// </summary>
			private bool _started;

			public TaskImpl(Job job)
			{
				this._job = job;
			}

			#region IDisposable implementation

			public void Dispose()
			{
				this._job = null;
                this.Error = string.Empty;
			}

			#endregion

            public float Progress { get; private set; }

			public bool IsComplete { get { return this.State == TaskState.Complete; } }
			public bool Success { get; private set; }
			public string Error { get; private set; }
			public TaskState State { get; private set; }

            /// <summary>
            /// The handler waits on the returned coroutine, so the next task begins when the job's
            /// routine ends, whether or not Resolve or Reject was called.
            /// </summary>
            public YieldInstruction Execute()
            {
                // The job gets the completer rather than the task, so it can only report progress
                // and results.
                TaskCompleter completer = new TaskCompleterImpl(this);
                this._started = true;
                var routine = this._job.Execute(completer);
                return RoutineExecutor.StartRoutine(routine);
            }

			#region Job Callbacks

            public void Update(float progress)
            {   
                this.Progress = progress;
            }

            public void Resolve()
            {
                this.State = TaskState.Complete;
                this.Success = true;
            }

            /// <summary>
            /// Failure also sets the Complete state, so IsComplete is true either way, and Success
            /// tells the two apart.
            /// </summary>
            public void Reject(string reason)
            {
                this.State = TaskState.Complete;
                this.Success = false;
                this.Error = reason;
            }

			#endregion

            #region AsyncFeedback implementation
            
            public YieldInstruction WaitForStart()
            {
                return RoutineExecutor.StartRoutine(WaitForStartRoutine());
            }

            public YieldInstruction WaitForComplete()
            {
                return RoutineExecutor.StartRoutine(WaitForCompleteRoutine());
            }

            /// <summary>
            /// Yields one frame per pass until Execute has begun or the state has left Created.
            /// </summary>
            private IEnumerator WaitForStartRoutine()
            {
                while (!this._started && this.State == TaskState.Created)
                    yield return null;
            }

            /// <summary>
            /// Wait end of execution.
            /// </summary>
            private IEnumerator WaitForCompleteRoutine()
            {
                // Checks only State, so if a job never calls Resolve or Reject, this keeps polling
                // every frame.
                while (this.State != TaskState.Complete)
                    yield return null;
            }

			#endregion
		}

        private class TaskCompleterImpl : TaskCompleter
        {
            private readonly TaskImpl _task;

            public TaskCompleterImpl(TaskImpl task)
            {
                this._task = task;
            }

            public void Update(float progress)
            {
                this._task.Update(progress);
            }

            public void Resolve()
            {
                this._task.Resolve();
            }

            public void Reject(string reason)
            {
                this._task.Reject(reason);
            }
        }

		private readonly Queue<TaskImpl> _tasks = new Queue<TaskImpl>();

        /// <summary>
        /// Prioritized task will be executed before all other.
        /// </summary>
        private readonly Queue<TaskImpl> _importantTasks = new Queue<TaskImpl>();

        /// <summary>
        /// Gets value indicating whether worker is busy right now.
        /// </summary>
        public bool IsWorking { get; private set; }

        /// <summary>
        /// Add job to the worker.
        /// </summary>
        /// <returns>Task instance. Use for getting job status.</returns>
        /// <param name="job">Job to run.</param>
        /// <param name="priority">Whether job is prioritized.</param>
        public Task Add(Job job, bool priority = false)
        {
            var task = new TaskImpl(job);

            (priority ? this._importantTasks : this._tasks).Enqueue(task);

            // The handler sets IsWorking before its first yield, and it rechecks both queues after
            // each task, so tasks added while it runs join the current loop instead of starting a
            // second handler.
            if (!this.IsWorking)
                this.StartTaskHandler();

            return task;
        }

        private YieldInstruction StartTaskHandler()
        {
            return RoutineExecutor.StartRoutine(this.HandleTasksRoutine());
        }

		private IEnumerator HandleTasksRoutine()
		{
            this.IsWorking = true;

			while (this._tasks.Count > 0 || this._importantTasks.Count > 0)
			{
                // The queue is chosen again on every pass, so a priority task added during a
                // normal task runs next, but it does not interrupt the task already running.
                Queue<TaskImpl> queue = (this._importantTasks.Count > 0 ? this._importantTasks : this._tasks);
                TaskImpl task = queue.Dequeue();
                yield return task.Execute();
			}

            this.IsWorking = false;
		}
	}
}
