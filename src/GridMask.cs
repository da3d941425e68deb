/*
 * Masks grid content to the visible playing area by stencil: a main quad sized to the camera's
 * cell count follows the viewport, and pooled hole quads with stencil reference 0 are laid over
 * the invalid cells inside it. Init clones the materials, builds the main quad and subscribes to
 * the grid camera's move events, so it must run before any mask call and before OnDestroy. While
 * the camera moves, the main quad is recentred, FindHoleRects splits the invalid cells into
 * rectangles, and UpdateHoles places one hole quad per rectangle. MaskGameObject and
 * UnmaskGameObject swap renderer materials between masked and unmasked forms, caching Spine clones
 * by material name in two dictionaries.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;
using System;
using System.Collections.Generic;

public class GridMask : MonoBehaviour {

	/// <summary>
	/// Set as _StencilRef on the main mask and as _MaskStencilRef on every masked material, and
	/// reused as the pixel inset of the sprite region in CreateMask.
	/// </summary>
	public const int MASK_FLAG = 2;			//全灰色表示遮罩
	private const int MASK_HOLE_FLAG = 0;

    public const int MASK_FOAM = 14;            // used for cell type "foam_1"
    public const int MASK_FOAM_PLUS = 15;       // used for cell type "foam_2", "foam_3"
    public const int MASK_COLOR_LINE_OVER = 17;  // used for cell type color line，ColorLinePassFront ，the top layer
    public const int MASK_COLOR_LINE_UNDER = 18;  // used for cell type color line，the bottom layer

    public const int MASK_REDCARPET_MASK = 3;    // used for cell type "carpet_red_big" used for"装饰地毯"
    public Texture2D maskTexture;
	public Material maskMaterial;
	public Material maskedMaterial;
	public Material unmaskedMaterial;

	public Shader spineMaskedShader;

	public GridCamera gridCamera;

	private Material maskMainMaterial;
	private Material maskHoleMaterial;

	private GameObject maskMain;
	private List<GameObject> maskHoles;

	/// <summary>
	/// Masked clones are keyed by "GridMasked_" plus the original name, and the companion
	/// dictionary keys each original by its own name, so stripping the prefix from a clone's name
	/// finds its original.
	/// </summary>
	private Dictionary<string, Material> spineMaskedMaterials = new Dictionary<string, Material>();
	private Dictionary<string, Material> spineUnmaskedMaterials = new Dictionary<string, Material>();

	/// <summary>
	/// Each inspector material is cloned before its properties are set, so the edits stay off the
	/// shared assets; the maskedMaterial field itself is replaced by its clone.
	/// </summary>
	public void Init() {
		maskedMaterial = Instantiate(maskedMaterial);
		maskedMaterial.SetFloat ("_MaskStencilRef", MASK_FLAG);
		maskedMaterial.name = "GridMaskedMaterial";

		maskMainMaterial = Instantiate(maskMaterial);
		maskMainMaterial.SetFloat("_StencilRef", MASK_FLAG);
		maskMainMaterial.name = "GridMaskMainMaterial";

		maskHoleMaterial = Instantiate(maskMaterial);
		maskHoleMaterial.SetFloat("_StencilRef", MASK_HOLE_FLAG);
		maskHoleMaterial.name = "GridMaskHoleMaterial";

		maskMain = CreateMask ("Main", maskMainMaterial);
		// The main quad is one unit per cell (see CreateMask), so scaling it by the camera's
		// column and row counts makes it cover the whole camera view.
		maskMain.transform.localScale = new Vector3 (LevelController.Current.level.currentGrid.cameraColCount, LevelController.Current.level.currentGrid.cameraRowCount, 1);
		maskMain.transform.SetParent (transform, false);

		maskHoles = new List<GameObject> ();

        gridCamera.MoveStartEvent += OnGridMoveStart;
        gridCamera.MovingEvent += OnGridMoving;
		gridCamera.MoveCompleteEvent += OnGridMoveComplete;
	}

	/// <summary>
	/// Every child SpriteRenderer gets the one shared masked material. Spine meshes instead get
	/// per-material clones of their originals that keep the original's properties but use
	/// spineMaskedShader.
	/// </summary>
	public void MaskGameObject(GameObject go) {
		SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer> ();
		for (int i = 0; i < spriteRenderers.Length; i++) {
			spriteRenderers [i].sharedMaterial = maskedMaterial;
		}

		SkeletonAnimation[] skeletons = go.GetComponentsInChildren<SkeletonAnimation>();
		for (int i = 0; i < skeletons.Length; i++) {
			MeshRenderer meshRenderer = skeletons [i].gameObject.GetComponent<MeshRenderer> ();

			Material[] materials = meshRenderer.sharedMaterials;
			for (int j = 0; j < materials.Length; j++) {
				Material material = materials [j];

				if (material == null) {
					continue;
				}

				// A material already named as a masked clone is left alone, so masking the same
				// object twice changes nothing.
				if (spineMaskedMaterials.ContainsKey (material.name)) {
					continue;
				}

				// The first time a material name is seen, the original is cached and a masked
				// clone is made. Later skeletons using a material of that name reuse the same
				// clone; for example, two skeletons on a material "A" share one "GridMasked_A".
				if (!spineUnmaskedMaterials.ContainsKey (material.name)) {
					spineUnmaskedMaterials.Add (material.name, material);

					Material copyMaterial = Instantiate (material);
					copyMaterial.shader = spineMaskedShader;
					copyMaterial.SetFloat ("_MaskStencilRef", MASK_FLAG);
					copyMaterial.name = "GridMasked_" + material.name;

					spineMaskedMaterials.Add (copyMaterial.name, copyMaterial);
					materials [j] = copyMaterial;
				} else {
					materials [j] = spineMaskedMaterials ["GridMasked_" + material.name];
				}
			}
			// Null slots and slots that already hold masked clones go back to the renderer
			// unchanged.
			meshRenderer.sharedMaterials = materials;
		}
	}

	/// <summary>
	/// Sprites are set to unmaskedMaterial rather than to whatever they had before masking. For
	/// Spine, a masked clone is matched by its name, the "GridMasked_" prefix is cut off, and the
	/// cached original is put back; originals and unknown materials stay as they are.
	/// </summary>
	public void UnmaskGameObject(GameObject go) {
		SpriteRenderer[] spriteRenderers = go.GetComponentsInChildren<SpriteRenderer> ();
		for (int i = 0; i < spriteRenderers.Length; i++) {
			spriteRenderers [i].sharedMaterial = unmaskedMaterial;
		}

		SkeletonAnimation[] skeletons = go.GetComponentsInChildren<SkeletonAnimation>();
		for (int i = 0; i < skeletons.Length; i++) {
			MeshRenderer meshRenderer = skeletons [i].gameObject.GetComponent<MeshRenderer> ();

			Material[] materials = meshRenderer.sharedMaterials;
			for (int j = 0; j < materials.Length; j++) {
				Material material = materials [j];

				if (material == null) {
					continue;
				}

				if (spineUnmaskedMaterials.ContainsKey (material.name)) {
					continue;
				}

				if (spineMaskedMaterials.ContainsKey (material.name)) {
					// For example, "GridMasked_A" yields the key "A".
					string key = material.name.Substring ("GridMasked_".Length);

					if (spineUnmaskedMaterials.ContainsKey (key)) {
						Material unmaskedMaterial = spineUnmaskedMaterials [key];
						materials [j] = unmaskedMaterial;
					} else {
						//没有related unmask material
					}
				}
			}
			meshRenderer.sharedMaterials = materials;
		}
	}

	void OnDestroy() {
		gridCamera.MoveStartEvent -= OnGridMoveStart;
		gridCamera.MovingEvent -= OnGridMoving;
		gridCamera.MoveCompleteEvent -= OnGridMoveComplete;
	}

	private void OnGridMoveStart(Vector3 position) {
	}

	/// <summary>
	/// Both moving and move-complete recompute the main position and all holes, so the last update
	/// matches the resting viewport.
	/// </summary>
	private void OnGridMoving(Vector3 position) {
		UpdateMain ();
		UpdateHoles ();
	}

	private void OnGridMoveComplete(Vector3 position) {
		UpdateMain ();
		UpdateHoles ();
	}

	/// <summary>
	/// Reads the viewport from the static GridCamera.current rather than from the gridCamera field.
	/// </summary>
	private void UpdateMain() {
		GridViewport viewport = GridCamera.current.viewport;
		maskMain.transform.SetPositionXY (viewport.centerX, viewport.centerY);
	}

	/// <summary>
	/// Hole quads are pooled: the i-th rectangle reuses the i-th quad, which is created only when
	/// the list is too short, and quads past the last rectangle are deactivated rather than
	/// destroyed.
	/// </summary>
	private void UpdateHoles() {
		List<Rect> holeRects = FindHoleRects ();
		int i = 0;
		for (; i < holeRects.Count; i++) {
			Rect rect = holeRects [i];
			if (maskHoles.Count <= i) {
				maskHoles.Add (CreateMask ("Hole" + i, maskHoleMaterial));
				maskHoles [i].transform.SetParent (transform, false);
			}
			// FindHoleRects stores the right and top edges in the width and height fields, so
			// subtracting x and y gives the size in cells. The midpoint minus half a cell gives
			// the centre, because cell centres sit on whole numbers. For example, rect (2, 4, 3,
			// 7) covers column 2, rows 4 to 6, giving scale (1, 3) and position (2, 5).
			maskHoles [i].transform.localScale = new Vector3 (rect.width-rect.x, rect.height-rect.y, 1);
			// The small negative Z puts each hole just in front of the main quad in local space.
			maskHoles [i].transform.localPosition = new Vector3 ((rect.width+rect.x-1) * 0.5f, (rect.height+rect.y-1) * 0.5f, -0.0001f);
			maskHoles [i].SetActive (true);
		}
		for(; i < maskHoles.Count; i++){
			maskHoles [i].SetActive (false);
		}
	}

	/// <summary>
	/// Scans the viewport with x as the row and y as the column, skipping valid cells and cells
	/// already covered. flags is indexed relative to the viewport start and marks cells already
	/// placed in a rectangle.
	/// </summary>
	private List<Rect> FindHoleRects() {
		float offsetY = 0;
		GridViewport viewport = GridCamera.current.viewport;
		GridPosition start = viewport.start;
		GridPosition end = viewport.end;

		List<Rect> holeRects = new List<Rect> ();
		bool[,] flags = new bool[end.row-start.row, end.col-start.col];
		for (int x = start.row; x < end.row; x++) {
			for (int y = start.col; y < end.col; y++) {

				if (flags [x - start.row, y - start.col]) {
					continue;
				}

				if (viewport.IsCellValid (x, y)) {
					continue;
				}

				// The Rect's x is the column and its y is the row.
				Rect rect = new Rect (y, x, 1, 1);

				bool upVisable = false;
				bool downVisable = false;
				bool leftVisable = false;
				bool rightVisable = false;
				// A cell with a visible neighbour on any diagonal becomes its own one-cell hole;
				// with offsetY at 0, its edges stay on the cell border.
				if (viewport.IsVisableAt (x, y, DirectionUtil.dirToV2 (Direction.LeftDown))) {
					downVisable = true;
					leftVisable = true;
				}
				if (viewport.IsVisableAt (x, y, DirectionUtil.dirToV2 (Direction.RightDown))) {
					downVisable = true;
					rightVisable = true;
				}
				if (viewport.IsVisableAt (x, y, DirectionUtil.dirToV2 (Direction.LeftUp))) {
					upVisable = true;
					leftVisable = true;
				}
				if (viewport.IsVisableAt (x, y, DirectionUtil.dirToV2 (Direction.RightUp))) {
					upVisable = true;
					rightVisable = true;
				}

				if (upVisable || downVisable || rightVisable || leftVisable) {
					float arcRectBottom = rect.y + (downVisable ? offsetY : 0);
					float arcRectTop = rect.y + rect.height - (upVisable ? offsetY : 0);
					float arcRectLeft = rect.x + (leftVisable ? offsetY : 0);
					float arcRectRight = rect.x + rect.width - (rightVisable ? offsetY : 0);

					// This Rect is built from left, bottom, right and top, so its width and height
					// fields hold the right and top edges, which is the form UpdateHoles expects.
					rect = new Rect (arcRectLeft, arcRectBottom, arcRectRight, arcRectTop);
					holeRects.Add (rect);
					flags [x - start.row, y - start.col] = true;
				} else {
					// Otherwise the rectangle grows from this cell. While it is square, it tries
					// to add a column to the right and a row above at once, then keeps growing
					// only the longer side. A side stops when its next cell is outside the
					// viewport, valid, next to a visible diagonal or already flagged. Only cells
					// on the start row and the start column are tested.
					int factor = 1;
					bool horizontal = false;
					bool vertical = false;
					while (true) {
						if (rect.width == rect.height) {
							if (y + factor < end.col && !viewport.IsCellValid (x, y + factor) && !viewport.HasVisableAngle(x, y + factor) && !flags [x - start.row, y - start.col + factor]) {
								rect.width++;
							} else {
								vertical = true;
							}
							if (x + factor < end.row && !viewport.IsCellValid (x + factor, y) && !viewport.HasVisableAngle(x + factor, y) && !flags [x - start.row + factor, y - start.col]) {
								rect.height++;
							} else {
								horizontal = true;
							}
						} else if (rect.width > rect.height) {
							if (y + factor < end.col && !viewport.IsCellValid (x, y + factor) && !viewport.HasVisableAngle(x, y + factor) && !flags [x - start.row, y - start.col + factor]) {
								rect.width++;
							} else {
								vertical = true;
							}
						} else {
							if (x + factor < end.row && !viewport.IsCellValid (x + factor, y) && !viewport.HasVisableAngle(x + factor, y) && !flags [x - start.row + factor, y - start.col]) {
								rect.height++;
							} else {
								horizontal = true;
							}
						}

						// When both sides are stuck, the shorter one is cut back to 1, so the
						// result is a single row or a single column. For example, a free 3 by 3
						// block grows to 3 by 3, both checks then fail, and width becomes 1,
						// leaving one column of 3 rows.
						if (horizontal && vertical) {
							if (rect.height >= rect.width) {
								rect.width = 1;
							} else {
								rect.height = 1;
							}
							break;
						}

						factor++;
					}
					// Marks the kept cells so later scan positions skip them; i walks columns and
					// j walks rows.
					for(int i = 0; i < rect.width; i++){
						for (int j = 0; j < rect.height; j++) {
							flags [x - start.row + j, y - start.col + i] = true;
						}
					}

					// Converts the size into right and top edges, matching the one-cell case
					// above.
					rect.width = rect.x + rect.width;
					rect.height = rect.y + rect.height;

					holeRects.Add (rect);
				}
			}
		}

		return holeRects;
	}

	/// <summary>
	/// The sprite takes a 100 by 100 pixel region of maskTexture, inset by MASK_FLAG + 1 pixels and
	/// pivoted at its centre. At Sprite.Create's default of 100 pixels per unit it is one unit
	/// wide, so localScale equals size in cells.
	/// </summary>
	private GameObject CreateMask(string name, Material material) {
		GameObject go = new GameObject (name);
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer> ();
		Sprite sprite = Sprite.Create (maskTexture, new Rect (MASK_FLAG+1, MASK_FLAG+1, 100f, 100f), new Vector2 (0.5f, 0.5f));
		renderer.sprite = sprite;
		renderer.sharedMaterial = material;
		return go;
	}

	/// <summary>
	/// With mask true, returns a new clone of maskMaterial with _StencilRef set; otherwise returns
	/// a new clone of maskedMaterial with _MaskStencilRef set. After Init, the masked source is the
	/// already cloned maskedMaterial.
	/// </summary>
	public Material CreateSpriteMask(bool mask, int stencilRef) {
		Material material;
		if (mask) {
			material = UnityEngine.Object.Instantiate(maskMaterial);
			material.SetFloat ("_StencilRef", stencilRef);
			material.name = "MaskMat_" + stencilRef;
		} else {
			material = UnityEngine.Object.Instantiate(maskedMaterial);
			material.SetFloat ("_MaskStencilRef", stencilRef);
			material.name = "MaskedMat_" + stencilRef;
		}
		return material;
	}
}
