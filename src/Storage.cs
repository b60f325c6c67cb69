using System;
using UnityEngine;

/// <summary>
/// Paths in the app's documents folder, where the file source reads its tours.
/// </summary>
public static class Storage
{
	public static string documents
	{
		get { return Application.persistentDataPath; }
	}

	public static string combinePath(params string[] parts)
	{
		return string.Join("/", parts);
	}

	/// <summary>
	/// Drops the empty segments that missing lines leave: "a//b/" gives "a/b".
	/// </summary>
	public static string cleanPath(string path)
	{
		return string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));
	}
}
