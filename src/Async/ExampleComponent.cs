/*
 * Shows two ways to compose asynchronous steps with Future: nested Then callbacks, and a flat
 * chain where each Then takes a method that returns the next Future. Each step method creates a
 * Promise, may resolve it, and returns its Future through Defer.
 */
using System;
using UnityEngine;

namespace Async
{
	public class ExampleComponent : MonoBehaviour
	{
		private static FutureCallback<string> step3;
		private static FutureCallback<string> step5;

		void Start()
		{
			// Use block style for defining callback
			this.GenerateInteger().Then((i) =>
			{
				this.IntegerToString(i).Then((s1) =>
				{
					this.HashToMD5(s1).Then((bytes) =>
					{
						this.BytesToString(bytes).Then((s2) =>
						{
							Debug.Log(s2);
						});
					});
				});
			});

			// Use chain-method style
			this.GenerateInteger()
				.Then<string>(this.IntegerToString)
				.Then<byte[]>(this.HashToMD5)
				.Then<string>(this.BytesToString)
				.Then((s2) =>
				{
					Debug.Log(s2);
				});
		}

		private Future<int> GenerateInteger()
		{
			Promise<int> deferred = new Promise<int>();

			// The integer overload of Random.Range excludes its upper bound, so the value is 0
			// through 9.
			int i = UnityEngine.Random.Range(0, 10);
			deferred.Resolve(i);

			return deferred.Defer();
		}

		private Future<string> IntegerToString(int i)
		{
			Promise<string> deferred = new Promise<string>();

			string s = i.ToString();
			deferred.Resolve(s);

			return deferred.Defer();
		}

		private Future<byte[]> HashToMD5(string text)
		{
			Promise<byte[]> deferred = new Promise<byte[]>();

			return deferred.Defer();
		}

		private Future<string> BytesToString(byte[] bytes)
		{
			Promise<string> deferred = new Promise<string>();

			return deferred.Defer();
		}
	}
}
