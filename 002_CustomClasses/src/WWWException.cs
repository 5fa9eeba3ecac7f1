/*
 * Exception type whose only constructor takes a Unity WWW request.
 */
using System;
using UnityEngine;
internal class WWWException : Exception
{
	public WWWException(WWW www)
	{
	}
}
