/*
 * Draws a border around the current level grid once, on Start, and leaves it in place.
 * GridBorderFixed builds a viewport from the grid's spans, runs the same corner-piece pass as the
 * camera-driven border, then marks every node stable. GridBorderNodeFixed mirrors the node class
 * with its own static materials and pool, so it never shares pieces or materials with
 * GridBorderNode.
 */
using UnityEngine;
using System.Collections.Generic;


	public class GridBorderNodeFixed
	{
		public static Material s_stableMaterial;
		public static Material s_unstableMaterial;


		/// <summary>
		/// A separate stack for each piece id 0–15; an id outside that range throws on lookup.
		/// </summary>
		static Dictionary<int, Stack<GridBorderNodeFixed>> pool = new Dictionary<int, Stack<GridBorderNodeFixed>> ();

		int _assetId;
		GameObject _go;
		SpriteRenderer _sr;
		MaterialPropertyBlock _mpb;
		Vector2 _textureOffset;
		Rect _clipRect;
		bool _isStable = false;

		static GridBorderNodeFixed ()
		{
			for (var i = 0; i < 16; i++) {
				pool.Add (i, new Stack<GridBorderNodeFixed> ());
			}
		}

		public GridBorderNodeFixed (int assetId, Texture2D texture, Material material, Material materialFixed)
		{
			_assetId = assetId;
			_go = new GameObject ();
			Rect spriteRect = new Rect (0, 0, 100, 100);
			// Same atlas cut as the dynamic node: id 13 gives x = 3 + 3*104 = 315 and y = 3 +
			// 1*104 = 107.
			spriteRect.x = 3 + _assetId / 4 * 104;
			spriteRect.y = 3 + _assetId % 4 * 104;
			Sprite sprite = Sprite.Create (texture, spriteRect, new Vector2(0.5f, 0.5f), 100);

			_sr = _go.AddComponent<SpriteRenderer> ();
			_sr.sharedMaterial = material;
			_sr.sprite = sprite;

			_mpb = new MaterialPropertyBlock ();
			_sr.GetPropertyBlock (_mpb);

			Vector2 textureOffset;
			textureOffset.x = spriteRect.x / texture.width;
			textureOffset.y = spriteRect.y / texture.height;
			this.textureOffset = textureOffset;
			float scale = 1.01f; //fix space issue so add 0.01
			_go.transform.localScale = new Vector3 (scale, scale, 1);
		}

		/// <summary>
		/// A reused node is inactive and unparented until Draw sets it up.
		/// </summary>
		public static GridBorderNodeFixed GetNode (int assetId, Texture2D texture, Material material, Material materialFixed)
		{
			if (pool [assetId].Count > 0) {
				return pool [assetId].Pop ();
			} else {
				return new GridBorderNodeFixed (assetId, texture, material, materialFixed);
			}
		}

		public static void ClearPool ()
		{
			for (var i = 0; i < 16; i++) {
				pool [i].Clear ();
			}
		}

		/// <summary>
		/// Deactivates and unparents the node before it is pooled, so it neither renders nor
		/// follows the border.
		/// </summary>
		public static void PutNode (GridBorderNodeFixed node)
		{
			var go = node.gameObject;
			go.SetActive (false);
			go.transform.SetParent (null, false);
			go.name = "Pool" + node.assetId + ":" + pool [node.assetId].Count;
			pool [node.assetId].Push (node);
		}

		public int assetId {
			get { return _assetId; }
		}

		public GameObject gameObject {
			get { return _go; }
		}

		public Vector2 textureOffset {
			get { return _textureOffset; }
			set {
				_textureOffset = value;
				_mpb.SetFloat ("_TextureX", _textureOffset.x);
				_mpb.SetFloat ("_TextureY", _textureOffset.y);
				_sr.SetPropertyBlock (_mpb);
			}
		}

		public Rect clipRect {
			get { return _clipRect; }
			set {
				_clipRect = value;
				_mpb.SetFloat ("_ClipRectX", _clipRect.x);
				_mpb.SetFloat ("_ClipRectY", _clipRect.y);
				_mpb.SetFloat ("_ClipRectW", _clipRect.width);
				_mpb.SetFloat ("_ClipRectH", _clipRect.height);
				_sr.SetPropertyBlock (_mpb);
			}
		}

		/// <summary>
		/// Stable uses s_stableMaterial with a zero texture offset; unstable restores the saved
		/// offset. Nothing happens when the value is unchanged.
		/// </summary>
		public bool isStable {
			set {
				if (_isStable == value) {
					return;
				}
				_isStable = value;
				if (_isStable) {
					_sr.sharedMaterial = s_stableMaterial;
					_sr.GetPropertyBlock (_mpb);
					_mpb.SetFloat ("_TextureX", 0);
					_mpb.SetFloat ("_TextureY", 0);
					_sr.SetPropertyBlock (_mpb);
				} else {
					_sr.sharedMaterial = s_unstableMaterial;
					_sr.GetPropertyBlock (_mpb);
					textureOffset = _textureOffset;
				}
			}
		}
	}

	public class GridBorderFixed : MonoBehaviour
    {
		public Texture2D borderTexture;
		public Material borderMaterial;
		public Material borderMaterialFixed;
		public GridCamera gridCamera;

		Stack<GridBorderNodeFixed> _activeNodes;

		void Start ()
        {
            // The materials are cloned so the fixed stencil value is set on copies and not on the
            // assigned assets.
            borderMaterial = GameObject.Instantiate(borderMaterial);
            borderMaterial.name = "GridBorderFixedMaterial";
            borderMaterial.SetFloat("_MaskStencilRef", GridBorder.MASK_FIXED);
            borderMaterialFixed = GameObject.Instantiate(borderMaterialFixed);
            borderMaterialFixed.name = "GridBorderMaterialDefault";
            borderMaterialFixed.SetFloat("_MaskStencilRef", GridBorder.MASK_FIXED);

            _activeNodes = new Stack<GridBorderNodeFixed>();

            // Must be set before the loop that marks nodes stable, because that loop reads
            // s_stableMaterial.
            GridBorderNodeFixed.s_stableMaterial = borderMaterialFixed;
            GridBorderNodeFixed.s_unstableMaterial = borderMaterial;

            // No camera events are subscribed, so this Start call is the only draw.
            Draw();

            foreach (var node in _activeNodes)
            {
                node.isStable = true;
            }
        }

		void OnDestroy ()
		{
            GridBorderNodeFixed.ClearPool();
        }

        void Draw()
        {
			// The viewport is built from the row and column spans of the current grid's range.
			var originalRange = LevelController.Current.level.currentGrid.range;
			var viewport = new GridViewport(new GridSize(originalRange.rowSpan, originalRange.colSpan));

            var pos = new Vector3();
			var totalRow = viewport.totalSize.rowSpan;
			var totalCol = viewport.totalSize.colSpan;
			var startRow = viewport.start.row;
			var endRow = viewport.end.row;
			var startCol = viewport.start.col;
			var endCol = viewport.end.col;
            var clipRange = new Rect();

			// Same fractional-offset split as GridBorder.Draw; clipping happens only when this
			// viewport reports a non-zero offset.
			var offsetX = viewport.offsetX % 1;
			var leftOffsetClipW = 0f; //从外界看上来，某个格子要被切掉的宽度
			var leftToBeClippedW = 0f; //要小于格子最左端0.5格的宽度范围
			var rightOffsetClipW = 0f;
			var rightToBeClippedW = 0f;
			var rightRemainingClipW = 0f;
			if (offsetX != 0) {
				if (offsetX > 0) {
					leftOffsetClipW = (offsetX < 0.5f ? offsetX : 0.5f);
					leftToBeClippedW = offsetX - 0.5f;
					if (leftToBeClippedW < 0)
						leftToBeClippedW = 0;
					rightOffsetClipW = 1 - offsetX;
				} else {
					rightOffsetClipW = -offsetX;
					offsetX = 0;
				}

				if (endCol < 0 || endCol > totalCol) {
					rightOffsetClipW = 0;
				}

				if (rightOffsetClipW > 0) {
					rightToBeClippedW = (rightOffsetClipW < 0.5f ? rightOffsetClipW : 0.5f);
					rightRemainingClipW = rightOffsetClipW - 0.5f;
					if (rightRemainingClipW < 0)
						rightRemainingClipW = 0;
				}
			}

			var offsetY = viewport.offsetY % 1;
			var upOffsetClipH = 0f;
			var upToBeClippedH = 0f;
			var downOffsetClipH = 0f;
			var downToBeClippedH = 0f;
			var downRemainingClipH = 0f;
			if (offsetY != 0) {
				if (offsetY > 0) {
					upOffsetClipH = (offsetY < 0.5f ? offsetY : 0.5f);
					upToBeClippedH = offsetY - 0.5f;
					if (upToBeClippedH < 0)
						upToBeClippedH = 0;
					downOffsetClipH = 1 - offsetY;
				} else {
					downOffsetClipH = -offsetY;
					offsetY = 0;
				}
				if (endRow < 0 || endRow > totalRow) {
					downOffsetClipH = 0;
				}
				if (downOffsetClipH > 0) {
					downToBeClippedH = (downOffsetClipH < 0.5f ? downOffsetClipH : 0.5f);
					downRemainingClipH = downOffsetClipH - 0.5f;
					if (downRemainingClipH < 0)
						downRemainingClipH = 0;
				}
			}

            // On the single draw from Start this stack is still empty.
            while (_activeNodes.Count > 0)
            {
                GridBorderNodeFixed.PutNode(_activeNodes.Pop());
            }

			for (var r = startRow; r <= endRow; r++) {
				for (var c = startCol; c <= endCol; c++) {
					// Same neighbour bits: ld=1, rd=2, lu=4, ru=8. A corner with only its
					// lower-right cell valid gets id 2; ids 0 and 15 are skipped.
					var ld = (c > 0 && r < totalRow && viewport.IsCellValid (r, c - 1)) ? 1 : 0;
					var lu = (c > 0 && r > 0 && viewport.IsCellValid (r - 1, c - 1)) ? 1 : 0;
					var rd = (c < totalCol && r < totalRow && viewport.IsCellValid (r, c)) ? 1 : 0;
					var ru = (c < totalCol && r > 0 && viewport.IsCellValid (r - 1, c)) ? 1 : 0;
					var index = ld | (rd << 1) | (lu << 2) | (ru << 3);
					if (index != 0) {
						if (index == 15) {
							continue;
						}
						var bid = index;
						var node = GridBorderNodeFixed.GetNode (bid, borderTexture, borderMaterial, borderMaterialFixed);
						_activeNodes.Push (node);
						// Set unstable so pieces keep the unstable material until Start marks them
						// stable.
						node.isStable = false;
						GameObject go = node.gameObject;

						go.name = "B" + r + "_" + c + ":" + bid;
						pos.x = c - 0.5f;
						pos.y = r - 0.5f;
						// One full tile in UV units, 100 pixels over the texture size, trimmed
						// only on the first two and last two rows and columns.
						clipRange.Set (0, 0, 100f / borderTexture.width, 100f / borderTexture.height);
						if (c == startCol) {
							if (leftOffsetClipW > 0) {
								clipRange.width -= leftOffsetClipW * clipRange.width;
								pos.x += offsetX;
							}
						} else if (c == startCol + 1) {
							if (leftToBeClippedW > 0) {
								clipRange.x = leftToBeClippedW * clipRange.width;
								clipRange.width -= clipRange.x;
							}
						} else if (c == endCol - 1) {
							if (rightRemainingClipW > 0) {
								clipRange.width -= rightRemainingClipW * clipRange.width;
							}
						} else if (c == endCol) {
							if (rightToBeClippedW > 0) {
								clipRange.x = rightToBeClippedW * clipRange.width;
								clipRange.width -= clipRange.x;
								pos.x -= rightOffsetClipW;
							}
						}

						if (r == startRow) {
							if (upOffsetClipH > 0) {
								clipRange.height -= upOffsetClipH * clipRange.height;
								pos.y += offsetY;
							}
						} else if (r == startRow + 1) {
							if (upToBeClippedH > 0) {
								clipRange.y = upToBeClippedH * clipRange.height;
								clipRange.height -= clipRange.y;
							}
						} else if (r == endRow - 1) {
							if (downRemainingClipH > 0) {
								clipRange.height -= downRemainingClipH * clipRange.height;
							}
						} else if (r == endRow) {
							if (downToBeClippedH > 0) {
								clipRange.y = downToBeClippedH * clipRange.height;
								clipRange.height -= clipRange.y;
								pos.y -= downOffsetClipH;
							}
						}
						node.clipRect = clipRange;
						// worldPositionStays is false, so the node's transform is relative to this
						// component, and the local position is set after parenting.
						go.transform.SetParent (transform, false);
						go.transform.localPosition = pos;
						go.SetActive (true);
					}
				}
			}
        }
    }
