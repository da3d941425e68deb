/*
 * Static helpers for uGUI RectTransforms: placing an element beside a target, pushing it back
 * inside an area, offsetting it, getting a screen position, and changing anchors without moving
 * it. Each method works only on the transforms passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UGUITools {

	public static void SettingUGUPosNearOneUIWithMiddleAnchor(RectTransform self, RectTransform target, float hor, float ver, Vector2 voffset)
	{
		if (self == null || target == null)
			return;
		// The size is captured before reparenting so it can be restored as sizeDelta after the
		// anchors collapse to the centre.
		Rect selfrect = self.rect;
		self.SetParent (target, false);
		Vector2 anchorMin = Vector2.one * 0.5f;
		Vector2 anchorMax = Vector2.one * 0.5f;
		Vector2 offsetmax = Vector2.one * 0.5f;
		Vector3 pos = Vector3.zero;
		// hor and ver choose the side: 0.5 centres, lower values place self left or below, higher
		// values right or above. For example, hor 0 with widths 100 and 200 gives x = -(50 + 100)
		// = -150, so with a centred pivot self's right edge meets the target's left edge.
		pos.x -= (0.5f - hor) * self.rect.width + Math.Sign (0.5f - hor) * target.rect.width * 0.5f;
		pos.y -= (0.5f - ver) * self.rect.height + Math.Sign (0.5f - ver) * target.rect.height * 0.5f;
		pos.x += voffset.x;
		pos.y += voffset.y;
		self.anchorMin = anchorMin;
		self.anchorMax = anchorMax;
		self.offsetMin = Vector2.zero;
		self.offsetMax = Vector2.zero;
		self.anchoredPosition = Vector2.zero;
		self.sizeDelta = selfrect.size;
		self.anchoredPosition3D = pos;
	}

	public static bool SetInLimitArea(RectTransform self, RectTransform targetArea, Transform uiRoot) { 
		if (null == self || null == targetArea)
			return false;
		Bounds boundSelf = RectTransformUtility.CalculateRelativeRectTransformBounds (uiRoot, self);
		Bounds boundTarget = RectTransformUtility.CalculateRelativeRectTransformBounds (uiRoot, targetArea);
		Vector2 offset = new Vector2 ();
		// The comparison uses bounds in uiRoot space. Overflow on the left or bottom shifts self
		// positive, and on the right or top negative. If self is larger than the area, only its
		// left or bottom edge is aligned, because those branches are checked first.
		if (boundSelf.center.x - boundSelf.extents.x < boundTarget.center.x - boundTarget.extents.x) {
			offset.x += Mathf.Abs (boundSelf.center.x - boundSelf.extents.x - (boundTarget.center.x - boundTarget.extents.x));
		} else if (boundSelf.center.x + boundSelf.extents.x > boundTarget.center.x + boundTarget.extents.x) {
			offset.x -= Mathf.Abs (boundSelf.center.x + boundSelf.extents.x - (boundTarget.center.x + boundTarget.extents.x));
		}
		if (boundSelf.center.y - boundSelf.extents.y < boundTarget.center.y - boundTarget.extents.y) {
			offset.y += Mathf.Abs (boundSelf.center.y - boundSelf.extents.y - (boundTarget.center.y - boundTarget.extents.y));
		} else if(boundSelf.center.y + boundSelf.extents.y > boundTarget.center.y + boundTarget.extents.y) {
			offset.y -= Mathf.Abs (boundSelf.center.y + boundSelf.extents.y - (boundTarget.center.y + boundTarget.extents.y));
		}
		self.anchoredPosition += offset;
		// Returns true only when a shift was applied.
		return offset != default(Vector2);
	}

	public static void RectTransformUseOneOffsetAtSelf(RectTransform rectTransform, Vector2 vOffset) {
		if (null == rectTransform ) {
			return;
		}
		Vector2 vTemp = rectTransform.anchoredPosition;
		vTemp += vOffset;
		rectTransform.anchoredPosition = vTemp;
	}

	/// <summary>
	/// Without a camera, the world position is returned unchanged.
	/// </summary>
	public static Vector3 GetPosScreen(RectTransform rectTransform, Camera uiCamera) { 
		Vector3 pos = rectTransform.position;
		if (uiCamera != null) {
			pos = uiCamera.WorldToScreenPoint (pos);
		}
		return pos;
	}
		
	public static void SetAnchorStayPosition(RectTransform rectTransform, Vector2 vAnchorMin, Vector2 vAnchorMax) {
		if (null == rectTransform) {
			return;
		}
		// Saving and restoring the world position keeps the element visually in place while its
		// anchors change.
		Vector3 tempPos = rectTransform.position;
		rectTransform.anchorMin = vAnchorMin;
		rectTransform.anchorMax = vAnchorMax;
		rectTransform.position = tempPos;
	}
}
