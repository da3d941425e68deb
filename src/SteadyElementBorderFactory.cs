/*
 * Creates a new named GameObject with a SteadyElementBorder that uses the texture loaded from
 * Resources and the given material.
 */
using UnityEngine;
using QuabeRex.Utils;

public class SteadyElementBorderFactory
{
	public SteadyElementBorderFactory ()
	{
	}

	public static SteadyElementBorder Create(string name, string texturePath, Material mat)
	{
		GameObject holder = new GameObject (name);
		SteadyElementBorder border = holder.AddComponent<SteadyElementBorder> ();
		border.borderTexture = Resources.Load<Texture2D> (texturePath);
		border.borderMaterial = mat;
		return border;
	}
}
