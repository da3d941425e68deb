/*
 * Renders the edited grid to JPG bytes through a dedicated camera that stays disabled except
 * during the capture. A static current reference is set in Awake and cleared in OnDestroy, and it
 * points to the most recently awoken instance. TakePhoto frames the camera on the grid's occupied
 * cells and brackets the render with grid.OnTakePhotoStart and OnTakePhotoEnd. It frees the
 * temporary render and read-back textures before returning.
 */
using UnityEngine;

namespace LevelEditor
{
	public class LETakePhotoForGrid : MonoBehaviour
	{
		private static LETakePhotoForGrid _current;
		public static LETakePhotoForGrid current { get { return _current; } }

		public Camera gridCamera;
		public LEGrid grid;

		// ========================================
		// Unity lifecycle

		void Awake()
		{
			_current = this;
			gridCamera.enabled = false;
		}

		void OnDestroy()
		{
			_current = null;
		}

		// ========================================

		public byte[] TakePhoto()
		{
			// caculate grid size
			int rowSpan = grid.model.rowSpan;
			int colSpan = grid.model.colSpan;
			// An empty grid gives an empty array and skips the render.
			if(rowSpan == 0 || colSpan == 0)
				return new byte[0];

			// One extra cell on each side pads the frame. For example, 9 columns at scale 1 give a
			// width of 11.
			float gridWidth = grid.transform.localScale.x * (colSpan + 2);
			float gridHeight = grid.transform.localScale.y * (rowSpan + 2);
			// The centre of the occupied cells in grid-local units. For example, colMin 0 with
			// colSpan 9 gives x 4.
			Vector3 gridCenterLocalPos = new Vector3(grid.model.colMin + (colSpan - 1)*0.5f, grid.model.rowMin + (rowSpan - 1)*0.5f, 0f);
			Vector3 gridCenterWorldPos = grid.transform.TransformPoint(gridCenterLocalPos);

			// start take
			grid.OnTakePhotoStart();
			gridCamera.enabled = true;
			// The camera is placed 10 units back along z from the grid centre.
			gridCamera.transform.position = new Vector3(gridCenterWorldPos.x, gridCenterWorldPos.y, gridCenterWorldPos.z - 10);
			// The orthographic size is half the view height, so the padded height fills the frame,
			// and the aspect then fits the width.
			gridCamera.orthographicSize = gridHeight*0.5f;
			gridCamera.aspect = gridWidth/gridHeight;

			// Width scales at 512 pixels per 9 columns, capped at 1024, and height follows the
			// padded aspect. With equal scales, 9 columns and 12 rows give 512 by (int)(512*14/11)
			// = 651. If the height tops 1024, both sides shrink in proportion.
			int renderWidth = Mathf.Min((int)(colSpan/9f*512f), 1024);
			int renderHeight = (int)(renderWidth * gridHeight/gridWidth);
			if(renderHeight > 1024)
			{
				renderWidth = (int)((1024f/renderHeight) * renderWidth);
				renderHeight = 1024;
			}

			RenderTexture savedRT = new RenderTexture(renderWidth, renderHeight, 24, RenderTextureFormat.ARGB32);
			gridCamera.targetTexture = savedRT;
			gridCamera.Render();
			// ReadPixels reads from the active render texture, so it must be set before the read.
			RenderTexture.active = savedRT;

			Texture2D screenshot = new Texture2D(renderWidth, renderHeight, TextureFormat.RGB24, false);
			screenshot.ReadPixels(new Rect(0, 0, renderWidth, renderHeight), 0, 0);
			screenshot.Apply();

			// Encoding happens before the textures are destroyed below.
			byte[] bytes = screenshot.EncodeToJPG();

			// stop take
			gridCamera.targetTexture = null;
			RenderTexture.active = null;
			// DestroyImmediate frees both textures now, not at the end of the frame.
			DestroyImmediate(savedRT);
			DestroyImmediate(screenshot);

			gridCamera.enabled = false;
			grid.OnTakePhotoEnd();

			return bytes;
		}
	}
}
