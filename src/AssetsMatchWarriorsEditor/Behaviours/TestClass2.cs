/*
 * A serializable asset type that holds a nested serializable object with one integer field.
 */
using System;
using UnityEngine;

namespace AssetsMatchWarriorsEditor.Behaviours
{
	[Serializable]
	public class TestClass : ScriptableObject
	{
		public TestClass2 testValue;

	}

	[Serializable]
	public class TestClass2
	{
		public int testValue2;
	}
}
