/*
 * Builds, for each vertex, the list of triangles that use it.
 */
using UnityEngine;

public class VertTriList {

	public int[][] list;

	public int[] this[int index] {
		get { return list[index];}
	}

	public VertTriList(int[] tri, int numVerts) {
		Init(tri, numVerts);
	}

	public VertTriList(Mesh mesh) {
		Init(mesh.triangles, mesh.vertexCount);
	}

	/// <summary>
	/// Counts uses per vertex, sizes each array, then fills it from the end by decrementing the
	/// count; i / 3 turns a corner index into its triangle index.
	/// </summary>
	public void Init(int[] tri, int numVerts) {

		int[] counts = new int[numVerts];
		for(int i=0; i<tri.Length; i++) {
			counts[tri[i]]++;
		}

		list = new int[numVerts][];
		for(int i=0; i<counts.Length; i++) {
			list[i] = new int[counts[i]];
		}

		for(int i=0; i<tri.Length; i++) {
			int idx = tri[i];
			list[idx][--counts[idx]] = i/3;
		}
	}

}
