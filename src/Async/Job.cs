using System.Collections;

namespace Async
{
	/// <summary>
	/// Work that a Worker runs as a routine; it reports progress and outcome through the completer.
	/// </summary>
	public interface Job
	{
		IEnumerator Execute(TaskCompleter completer);
	}
}
