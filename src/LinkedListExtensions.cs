using System.Collections.Generic;

public static class LinkedListExtensions
{
	/// <summary>
	/// Adds the items at the end of the list, in their order.
	/// </summary>
	public static void AppendRange<T>(this LinkedList<T> list, IEnumerable<T> items)
	{
		foreach (T item in items)
		{
			list.AddLast(item);
		}
	}
}
