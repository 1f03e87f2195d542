// Stand-in for the ex2D plug-in's plane component: a quad with anchor, offset, size and a render camera.
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class exPlane : MonoBehaviour
{
	public enum Anchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public Camera renderCamera;
	public bool noRendererEnabled;

	protected bool m_Dirty = true;
	[SerializeField] Anchor m_Anchor = Anchor.MiddleCenter;
	[SerializeField] Vector2 m_Offset;
	[SerializeField] protected float m_Width;
	[SerializeField] protected float m_Height;

	public Anchor anchor { get { return m_Anchor; } set { m_Anchor = value; m_Dirty = true; } }
	public Vector2 offset { get { return m_Offset; } set { m_Offset = value; m_Dirty = true; } }
	public virtual float width { get { return m_Width; } set { m_Width = value; m_Dirty = true; } }
	public virtual float height { get { return m_Height; } set { m_Height = value; m_Dirty = true; } }

	public MeshFilter meshFilter
	{
		get
		{
			var mf = GetComponent<MeshFilter>();
			return mf != null ? mf : gameObject.AddComponent<MeshFilter>();
		}
	}

	// Direction from the anchor point toward the quad's centre, in half sizes.
	public static Vector2 AnchorDirection(Anchor anchor)
	{
		int i = (int)anchor;
		return new Vector2(1 - i % 3, i / 3 - 1);
	}

	protected virtual void OnEnable()
	{
		SetRendererEnabled(true);
	}

	protected virtual void OnDisable()
	{
		SetRendererEnabled(false);
	}

	void SetRendererEnabled(bool enabled)
	{
		if (noRendererEnabled) return;
		var r = GetComponent<Renderer>();
		if (r != null) r.enabled = enabled;
	}
}
