using System;
using UnityEngine;

namespace QuabeRex
{
	/// <summary>
	/// Small asset helpers of the loaders: the URL that WWW reads a local file through, and a
	/// plain texture of one colour.
	/// </summary>
	public class AssetManager
	{
		/// <summary>The file:// URL of a local path, as WWW reads shipped and saved files.</summary>
		public static string GetFileURL(string path)
		{
			return path.Contains("://") ? path : "file://" + path;
		}

		/// <summary>A 2x2 texture filled with color.</summary>
		public static Texture2D GetSmallTexture(Color color)
		{
			Texture2D texture = new Texture2D(2, 2);
			texture.SetPixels(new Color[] { color, color, color, color });
			texture.Apply();
			return texture;
		}
	}
}
