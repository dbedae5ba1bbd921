using UnityEngine;

/// <summary>
/// Sprite is a textured element in the UI hierarchy.
/// </summary>

[AddComponentMenu("NGUI/UI/Sprite (Basic)")]
[ExecuteInEditMode]
public class UIEnhancedSprite : UISprite 
{
	public bool vflip;
	public bool hflip;

	/// <summary>
	/// Fill the draw buffers.
	/// </summary>

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		// v0 is the minimum corner of the sprite's outer UV rectangle and v1 is the maximum.
		Vector2 v0 = new Vector2(mOuterUV.xMin, mOuterUV.yMin);
		Vector2 v1 = new Vector2(mOuterUV.xMax, mOuterUV.yMax);

		// The quad runs top-right, bottom-right, bottom-left, top-left. Each UV added below pairs
		// one-to-one with these vertices in this order.
		verts.Add(new Vector3(1f, 0f, 0f));
		verts.Add(new Vector3(1f, -1f, 0f));
		verts.Add(new Vector3(0f, -1f, 0f));
		verts.Add(new Vector3(0f, 0f, 0f));

		if (!vflip && !hflip) // NO flip
		{
			uvs.Add(v1);
			uvs.Add(new Vector2(v1.x, v0.y));
			uvs.Add(v0);
			uvs.Add(new Vector2(v0.x, v1.y));
		}
		else if (vflip && hflip) // both flips first uv bottom-left
		{
			uvs.Add(v0);
			uvs.Add(new Vector2(v0.x, v1.y));
			uvs.Add(v1);
			uvs.Add(new Vector2(v1.x, v0.y));
		}
		else if (hflip) // hflip first uv top-left
		{
			uvs.Add(new Vector2(v0.x, v1.y));
			uvs.Add(v0);
			uvs.Add(new Vector2(v1.x, v0.y));
			uvs.Add(v1);
		}
		else if (vflip) // vflip first uv bottom-right
		{
			uvs.Add(new Vector2(v1.x, v0.y));
			uvs.Add(v1);
			uvs.Add(new Vector2(v0.x, v1.y));
			uvs.Add(v0);
		}
		
		// One colour per vertex, so there must be four entries.
		cols.Add(color);
		cols.Add(color);
		cols.Add(color);
		cols.Add(color);
	}
}
