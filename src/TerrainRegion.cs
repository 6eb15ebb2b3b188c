/*
 * Holds a closed polygon of points in the XZ plane, drawn in the editor as a wall mesh and tested
 * at runtime for whether a position lies inside it. CreateRegion builds the object with its mesh,
 * filter and renderer, and AddPoint or InsertPoint edit the local points and rebuild the mesh.
 * Awake hides the renderer, moves the points into world space and precomputes per-edge line
 * values, so PointInPolygon needs Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrainRegion : MonoBehaviour {
	public Mesh MeshData;
	public List<Vector3> Points = new List<Vector3>();
	float[] _constant;
	float[] _multiple;
	const float RegionHeight = 2f;

	public static TerrainRegion CreateRegion()
	{
		GameObject region = new GameObject("Region");
		region.layer = LayerMask.NameToLayer("EditorOnly");
		TerrainRegion r = region.AddComponent<TerrainRegion>();

		r.MeshData = new Mesh();
		r.MeshData.name = "Terrain Region Mesh";
		MeshFilter filter = region.AddComponent<MeshFilter>();
		MeshRenderer renderer = region.AddComponent<MeshRenderer>();

		filter.sharedMesh = r.MeshData;
		renderer.sharedMaterial = Resources.Load<Material>("TerrainRegionMaterial");

		return r;
	}

	void Awake()
	{
		GetComponent<MeshRenderer>().enabled = false;
		// Convert the points to world space
		for(int i = 0; i < Points.Count; i++)
		{
			Points[i] = transform.TransformPoint(Points[i]);
		}

		PrecalcValues();
	}

	/// <summary>
	/// For each edge from the previous point j to point i, stores values so that x = _constant +
	/// _multiple * z on that edge. For example, i at (x 2, z 0) and j at (x 4, z 2) give multiple 1
	/// and constant 2, so at z 1 the edge is at x 3.
	/// </summary>
	void PrecalcValues()
	{
		// Starting j at the last index makes the first edge close the polygon back to point 0.
		int j = Points.Count-1;
		_constant = new float[Points.Count];
		_multiple = new float[Points.Count];
		for(int i=0; i < Points.Count; i++) 
		{
			// Edges with equal z get fixed values; PointInPolygon never reads them because its
			// straddle test cannot pass for such an edge.
			if (Points[j].z == Points[i].z) 
			{
				_constant[i]=Points[i].x;
				_multiple[i]=0;
			}
			else 
			{
				_constant[i]=				
				Points[i].x
				- Points[i].z 
				* Points[j].x 
				/ (Points[j].z - Points[i].z)
				+ Points[i].z 
				* Points[i].x 
				/ (Points[j].z - Points[i].z);
				_multiple[i]= ( Points[j].x - Points[i].x ) / ( Points[j].z - Points[i].z );
			}
			j=i;
		}	
	}	
	public bool PointInPolygon(Vector3 pos) {
		int j = Points.Count-1;
		bool oddNodes = false;
		
		for (int i=0; i < Points.Count; i++) 
		{
			// Ray casting: an edge counts only if one end is below pos.z and the other is at or
			// above it.
			if (Points[i].z < pos.z && Points[j].z >= pos.z || Points[j].z < pos.z && Points[i].z >= pos.z) 
			{
				// Flips the result for each crossing on the lower-x side of pos; an odd count
				// means inside, and an empty list returns false.
				oddNodes^=(pos.z * _multiple[i] + _constant[i] < pos.x);
			}
			j=i; 
		}
		
		return oddNodes;
	}
	void OnDrawGizmosSelected()
	{
		DrawRegion(true, -1);
	}
	public void DrawRegion(bool selected, int currentIndex = -1)
	{
		if(Points.Count == 0)
			return;

		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.white;
		Gizmos.DrawWireMesh(MeshData);

		// An index of -1 or one out of range draws no marker.
		if(currentIndex >= 0 && currentIndex < Points.Count)
		{
			// Convert the point to world space
			Vector3 p = Points[currentIndex];
			p = transform.TransformPoint(p);

			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.color = Color.black;
			Gizmos.DrawCube(p + new Vector3(0, 1, 0), new Vector3(0.2f, 2, 0.2f));
		}
	}
	public void AddPoint(Vector3 point)
	{
		Points.Add(point);
		UpdateMesh();
	}
	public void InsertPoint(Vector3 point, int beforeIndex)
	{
		// Point can be inserted at the end
		beforeIndex = Mathf.Clamp(beforeIndex, 0, Points.Count);
		Points.Insert(beforeIndex, point);
		UpdateMesh();
	}
	public void UpdateMesh()
	{
		// Each point gives a ground vertex and one RegionHeight above; each edge to the next
		// point, with the last wrapping to 0, gets two triangles forming a wall quad. With 3
		// points there are 6 vertices, and the last edge uses vertices 4, 5, 0 and 1.
		int vertexCount = Points.Count * 2;
		Vector3[] newVertices = new Vector3[vertexCount];
		int faces = vertexCount * 6;
		int[] newTriangles = new int[faces];

		int pointer = 0;
		int trianglePointer = 0;
		for(int i = 0; i < Points.Count; i++)
		{
			int vert1 = pointer;
			int vert2 = (i == (Points.Count-1)) ? 0 : pointer + 2;
			// front face
			newTriangles[trianglePointer] = vert1;
			trianglePointer++;
			newTriangles[trianglePointer] = vert1+1;
			trianglePointer++;
			newTriangles[trianglePointer] = vert2;
			trianglePointer++;
			// back face
			newTriangles[trianglePointer] = vert1+1;
			trianglePointer++;
			newTriangles[trianglePointer] = vert2+1;
			trianglePointer++;
			newTriangles[trianglePointer] = vert2;
			trianglePointer++;

			newVertices[pointer] = Points[i];
			pointer++;
			newVertices[pointer] = Points[i];
			newVertices[pointer].y += RegionHeight;
			pointer++;
		}
		
		// Clearing triangles first stops Unity from rejecting old indices beyond a smaller new
		// vertex array.
		MeshData.triangles = null;
		
		MeshData.vertices = newVertices;
		
		MeshData.triangles = newTriangles;
		
		MeshData.RecalculateNormals();
		
		MeshData.RecalculateBounds();
	}
}
