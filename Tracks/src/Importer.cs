/*
 * Builds a Unity Mesh from an OBJ text file, reading only vertex positions, texture coordinates
 * and the position index of each face corner. The lines are kept in a static field, counted per
 * prefix to size the arrays, and then scanned once per prefix to fill them. Any exception is
 * logged and null is returned.
 */
using UnityEngine;
using System.IO;
using System;

public class Importer {
	static string[] lines = null;
	public static Mesh ImportObj(string filePath) {
		try {
			lines = File.ReadAllLines(filePath);
			Vector3[] vertices = new Vector3[Count("v ")];
			Vector2[] uvs = new Vector2[Count("vt ")];
			int[] indices = new int[Count("f ") * 3];
			int i = 0;
			foreach (string line in lines) {
				if (line.StartsWith("v ")) {
					string[] spl = line.Split(' ');
					// X is shifted by -17 on import. Fields are split on single spaces, so the
					// values must be separated by exactly one space.
					vertices[i++] = new Vector3(float.Parse(spl[1], Core.Utility.Parsing.Culture) - 17, float.Parse(spl[2], Core.Utility.Parsing.Culture), float.Parse(spl[3], Core.Utility.Parsing.Culture));
				}
			}
			i = 0;
			foreach (string line in lines) {
				if (line.StartsWith("vt ")) {
					string[] spl = line.Split(' ');
					uvs[i++] = new Vector2(float.Parse(spl[1], Core.Utility.Parsing.Culture), float.Parse(spl[2], Core.Utility.Parsing.Culture));
				}
			}

			i = 0;
			foreach (string line in lines) {
				if (line.StartsWith("f ")) {
					string[] spl = line.Split(' ');
					// Only the position index before the first slash is kept, converted from OBJ's
					// 1-based numbering: "f 4/2 5/3 6/1" yields 3, 4, 5. A face with more than
					// three corners contributes only its first three.
					indices[i++] = int.Parse(spl[1].Split('/')[0]) - 1;
					indices[i++] = int.Parse(spl[2].Split('/')[0]) - 1;
					indices[i++] = int.Parse(spl[3].Split('/')[0]) - 1;
				}
			}
			
			lines = null;
			Mesh m = new Mesh();
			m.vertices = vertices;
			m.uv = uvs;
			m.triangles = indices;
			return m;
		} catch (Exception e) {
		Debug.LogError(e.Message);
		return null; }
	}
	private static int Count(string start) {
		int result = 0;
		foreach (string line in lines) {
			if (line.StartsWith(start)) {
				result++;
			}
		}
		return result;
	}
}
