/*
 * Carries the counter Unity's undo snapshots, which UndoManager compares against its stacks.
 */
using UnityEngine;
using System;
using System.Reflection;
using UnityEditor;

namespace weldatix.peltetra.pmodel
{
	/** @private */
	[Serializable]
	[ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
	class PELTETRAUndoObject : ScriptableObject
	{		
		public int undoCount = 0;
	}
}
