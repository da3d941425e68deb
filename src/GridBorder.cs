/*
 * Draws border pieces around the valid grid cells inside the camera viewport, and rebuilds them
 * whenever the camera moves. GridBorder subscribes to the grid camera's moving and move-complete
 * events. Each Draw returns every active node to a pool keyed by piece id. It then walks each cell
 * corner in view, picks one of fourteen pieces from which of the four surrounding cells are valid,
 * and positions and clips that piece. GridBorderNode owns one sprite GameObject and its property
 * block, and swaps between two static materials that GridBorder.Awake must assign first.
 */
using UnityEngine;
using System.Collections.Generic;


	public class GridBorderNode
	{
		public static Material s_stableMaterial;
		public static Material s_unstableMaterial;


		/// <summary>
		/// One stack per piece id 0–15. A pooled node keeps the sprite cut for its id, so reuse is
		/// only by the same id; an id outside 0–15 makes the indexer throw KeyNotFoundException.
		/// </summary>
		static Dictionary<int, Stack<GridBorderNode>> pool = new Dictionary<int, Stack<GridBorderNode>> ();

		int _assetId;
		GameObject _go;
		SpriteRenderer _sr;
		MaterialPropertyBlock _mpb;
		/// <summary>
		/// Saved UV origin of this node's tile, written back to the block when the node becomes
		/// unstable again.
		/// </summary>
		Vector2 _textureOffset;
		Rect _clipRect;
		bool _isStable = false;

		static GridBorderNode ()
		{
			for (var i = 0; i < 16; i++) {
				pool.Add (i, new Stack<GridBorderNode> ());
			}
		}

		public GridBorderNode (int assetId, Texture2D texture, Material material, Material materialDefault)
		{
			_assetId = assetId;
			_go = new GameObject ();
			Rect spriteRect = new Rect (0, 0, 100, 100);
			// Cuts a 100-pixel tile on a 104-pixel pitch with a 3-pixel margin: id 6 gives x = 3 +
			// 1*104 = 107 and y = 3 + 2*104 = 211. At 100 pixels per unit the sprite is one world
			// unit, one cell.
			spriteRect.x = 3 + _assetId / 4 * 104;
			spriteRect.y = 3 + _assetId % 4 * 104;
			Sprite sprite = Sprite.Create (texture, spriteRect, new Vector2(0.5f, 0.5f), 100);

			_sr = _go.AddComponent<SpriteRenderer> ();
			_sr.sprite = sprite;
			_sr.sharedMaterial = material;

			_mpb = new MaterialPropertyBlock ();
			_sr.GetPropertyBlock (_mpb);

			Vector2 textureOffset;
			textureOffset.x = spriteRect.x / texture.width;
			textureOffset.y = spriteRect.y / texture.height;
			// Assigning through the property rather than the field also pushes _TextureX and
			// _TextureY to the renderer.
			this.textureOffset = textureOffset;
			float scale = 1.01f; //fix space issue so add 0.01
			_go.transform.localScale = new Vector3 (scale, scale, 1);
		}

		/// <summary>
		/// A reused node comes back inactive and unparented, so the caller must parent, position
		/// and activate it.
		/// </summary>
		public static GridBorderNode GetNode (int assetId, Texture2D texture, Material material, Material materialDefault)
		{
			if (pool [assetId].Count > 0) {
				return pool [assetId].Pop ();
			} else {
				return new GridBorderNode (assetId, texture, material, materialDefault);
			}
		}

		public static void ClearPool ()
		{
			for (var i = 0; i < 16; i++) {
				pool [i].Clear ();
			}
		}

		/// <summary>
		/// Deactivating and unparenting stops a pooled node from rendering or moving with the
		/// border; the name records its id and stack depth.
		/// </summary>
		public static void PutNode (GridBorderNode node)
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
				// Changes to _mpb reach the renderer only through SetPropertyBlock, so every
				// setter ends with it.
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
		/// Setter only, with no work when the value is unchanged. Stable zeroes the texture offset;
		/// unstable restores the saved offset. After each material swap the block is re-read before
		/// values are written.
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

	public class GridBorder : MonoBehaviour
    {
		public Texture2D borderTexture;
		public Material borderMaterial;
		public Material borderMaterialDefault;
		public GridCamera gridCamera;

		Stack<GridBorderNode> _activeNodes;
		/// <summary>
		/// World-space bounds of the placed nodes' centres, rebuilt on every Draw.
		/// </summary>
		public  Rect borderRange;
		public bool calculateFixedBorders = true; // default for ingame
		/// <summary>
		/// Stencil reference values for the copied materials: 0 for this border, 2 for
		/// GridBorderFixed.
		/// </summary>
		public const int MASK_FIXED = 2;
		public const int MASK_DYNAMIC = 0;

		void Awake ()
        {
            // The materials are cloned, so the stencil value is set on copies and not on the
            // assigned assets.
            borderMaterial = GameObject.Instantiate(borderMaterial);
            borderMaterial.name = "GridBorderMaterial";
            borderMaterial.SetFloat("_MaskStencilRef", MASK_DYNAMIC);
            borderMaterialDefault = GameObject.Instantiate(borderMaterialDefault);
            borderMaterialDefault.name = "GridBorderMaterialDefault";
            borderMaterialDefault.SetFloat("_MaskStencilRef", MASK_DYNAMIC);

            GridBorderNode.s_stableMaterial = borderMaterialDefault;
            GridBorderNode.s_unstableMaterial = borderMaterial;

            _activeNodes = new Stack<GridBorderNode>();
            // These subscriptions are removed in OnDestroy, so the camera stops calling a
            // destroyed component.
            gridCamera.MovingEvent += OnGridMoving;
            gridCamera.MoveCompleteEvent += OnGridMoveDone;

            ClearBorderRange();
        }

		void OnDestroy ()
		{
            gridCamera.MovingEvent -= OnGridMoving;
            gridCamera.MoveCompleteEvent -= OnGridMoveDone;
            GridBorderNode.ClearPool();
		}

        void OnGridMoving(Vector3 position)
        {
            Draw();
        }

        void OnGridMoveDone(Vector3 position)
        {
            Draw();
            // Redraws at the final position, then swaps every node from that draw to the stable
            // material.
            foreach (var node in _activeNodes)
            {
                node.isStable = true;
            }
        }

        void Draw()
        {
            ClearBorderRange();

            var viewport = GridCamera.current.viewport;

            var pos = new Vector3();
            var totalRow = viewport.totalSize.rowSpan;
            var totalCol = viewport.totalSize.colSpan;
            var startRow = viewport.start.row;
            var endRow = viewport.end.row;
            var startCol = viewport.start.col;
            var endCol = viewport.end.col;
            var clipRange = new Rect();

			// C# % keeps the sign, so offsetX lies in (-1, 1). For 0.7, the first column loses 0.5
			// of its width, the second 0.2, and the last 0.3. A negative value clips only the
			// right side and is reset to 0 so it adds no left shift.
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

			// Same split for rows: the up values clip the first two rows and the down values the
			// last two.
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

            // Every previous node goes back to the pool before any are taken, so last frame's
            // pieces are reused.
            while (_activeNodes.Count > 0)
            {
                GridBorderNode.PutNode(_activeNodes.Pop());
            }

			for (var r = startRow; r <= endRow; r++) {
				for (var c = startCol; c <= endCol; c++) {
					// Corner (r, c) touches cells in rows r-1 and r and columns c-1 and c. The
					// bits are ld=1, rd=2, lu=4 and ru=8. At r = 0, c = 0 only rd can be set,
					// giving id 2.
					var ld = (c > 0 && r < totalRow && viewport.IsCellValid (r, c - 1)) ? 1 : 0;
					var lu = (c > 0 && r > 0 && viewport.IsCellValid (r - 1, c - 1)) ? 1 : 0;
					var rd = (c < totalCol && r < totalRow && viewport.IsCellValid (r, c)) ? 1 : 0;
					var ru = (c < totalCol && r > 0 && viewport.IsCellValid (r - 1, c)) ? 1 : 0;
					var index = ld | (rd << 1) | (lu << 2) | (ru << 3);
					// Id 0 (no valid cell) and id 15 (an interior corner) need no piece.
					if (index != 0) {
						if (index == 15) {
							continue;
						}
						var bid = index;
						var node = GridBorderNode.GetNode (bid, borderTexture, borderMaterial, borderMaterialDefault);
						_activeNodes.Push (node);
						node.isStable = false;
						GameObject go = node.gameObject;

						go.name = "B" + r + "_" + c + ":" + bid;
						// Subtracting 0.5 centres the one-unit sprite on the corner.
						pos.x = c - 0.5f;
						pos.y = r - 0.5f;
						// Starts as one full tile in UV units. Only the first matching column
						// branch and the first matching row branch trim it.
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
						go.transform.SetParent (transform, false);
						go.transform.localPosition = pos;
						go.SetActive (true);
						RefreshBorderRange(new Vector2(go.transform.position.x, go.transform.position.y));
					}
				}
			}
        }

        private void ClearBorderRange()
        {
            // Inverted extremes, so the first RefreshBorderRange call sets both min and max. If
            // Draw places no node, the range stays inverted.
            borderRange.xMin = borderRange.yMin = int.MaxValue;
            borderRange.xMax = borderRange.yMax = int.MinValue;
        }

        private void RefreshBorderRange(Vector2 nodePos)
        {
            if (nodePos.x < borderRange.xMin)
                borderRange.xMin = nodePos.x;
            if (nodePos.x > borderRange.xMax)
                borderRange.xMax = nodePos.x;

            if (nodePos.y < borderRange.yMin)
                borderRange.yMin = nodePos.y;
            if (nodePos.y > borderRange.yMax)
                borderRange.yMax = nodePos.y;
        }
    }
