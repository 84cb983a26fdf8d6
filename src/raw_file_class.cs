/*
 * Serializable 16-bit raw heightmap file: its path, sample resolution and byte order (mode), the
 * bytes once read (loaded) and whether the tool created it or a filter links to it.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class raw_file_class {
	public string file=string.Empty;
	public Vector2 resolution;
	public raw_mode_enum mode=raw_mode_enum.Windows;
	public byte[] bytes;
	public bool loaded;
	public bool linked;
	public bool created;

	public bool exists(){
		return File.Exists(file);
	}
}
