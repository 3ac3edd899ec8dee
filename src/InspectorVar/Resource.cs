/*
 * Serializable holder for a single path string that Unity can store.
 */
using System;
using UnityEngine;

namespace InspectorVar{
	[System.Serializable]
	public class Resource{
		public string Path;
	}
}
