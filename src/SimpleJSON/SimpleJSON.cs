/*
 * Chooses compact or indented JSON text output, and array or object containers.
 */
using System;

namespace SimpleJSON
{
	public enum JSONTextMode
	{
		Compact,
		Indent
	}

	public enum JSONContainerType { Array, Object }
}
