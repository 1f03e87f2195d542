// Stand-in for the ex2D plug-in's sprite base: colour, scale, shear and the quad mesh built from them.
using System.Collections.Generic;
using UnityEngine;

public class exSpriteBase : exPlane
{
	[SerializeField] Color m_Color = Color.white;
	[SerializeField] Vector2 m_Scale = Vector2.one;
	[SerializeField] Vector2 m_Shear = Vector2.zero;
	public bool customSize;
	public bool useTextureOffset;

	public Color color { get { return m_Color; } set { m_Color = value; m_Dirty = true; } }
	public Vector2 scale { get { return m_Scale; } set { m_Scale = value; m_Dirty = true; } }
	public Vector2 shear { get { return m_Shear; } set { m_Shear = value; m_Dirty = true; } }

	// Quad bounds in local space after scale, anchor and offset.
	public Rect boundingRect
	{
		get
		{
			var size = new Vector2(width * scale.x, height * scale.y);
			var dir = AnchorDirection(anchor);
			var center = offset + new Vector2(dir.x * size.x, dir.y * size.y) * 0.5f;
			return new Rect(center.x - size.x * 0.5f, center.y - size.y * 0.5f, size.x, size.y);
		}
	}

	// UV rectangle of the shown image; the whole texture without an atlas.
	protected virtual Rect uvRect { get { return new Rect(0, 0, 1, 1); } }

	protected virtual bool uvFlipped { get { return false; } }

	public void CreateMeshIfNeeded()
	{
		var mf = meshFilter;
		if (mf.sharedMesh == null) mf.sharedMesh = new Mesh();
	}

	public void Commit()
	{
		CreateMeshIfNeeded();
		ForceUpdateMesh(meshFilter.sharedMesh);
		m_Dirty = false;
	}

	// Writes the quad (top-right, bottom-right, bottom-left, top-left) into the given mesh.
	public void ForceUpdateMesh(Mesh mesh)
	{
		var r = boundingRect;
		var corners = new[] { new Vector2(r.xMax, r.yMax), new Vector2(r.xMax, r.yMin), new Vector2(r.xMin, r.yMin), new Vector2(r.xMin, r.yMax) };
		var uv = uvRect;
		float u0 = uvFlipped ? uv.xMax : uv.xMin, u1 = uvFlipped ? uv.xMin : uv.xMax;
		var uvs = new List<Vector2> { new Vector2(u1, uv.yMax), new Vector2(u1, uv.yMin), new Vector2(u0, uv.yMin), new Vector2(u0, uv.yMax) };
		var vertices = new List<Vector3>();
		var colors = new List<Color32>();
		foreach (var c in corners)
		{
			vertices.Add(new Vector3(c.x + c.y * shear.x, c.y + c.x * shear.y, 0));
			colors.Add(color);
		}
		mesh.SetVertices(vertices);
		mesh.SetUVs(0, uvs);
		mesh.SetColors(colors);
		mesh.SetTriangles(new List<int> { 0, 1, 2, 0, 2, 3 }, 0);
		mesh.RecalculateBounds();
	}

	protected virtual void LateUpdate()
	{
		if (m_Dirty) Commit();
	}
}
