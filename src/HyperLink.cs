/*
 * Mesh effect on a Text that turns link markup into underlined, clickable regions. ModifyMesh
 * finds each link in text.text with the regex and treats character i's vertices as starting at i*6
 * in the vertex stream. SplitMultilineSegment breaks each link into one box per line,
 * DrawUnderLine appends a quad under each box, and a flag makes the next Update place pooled
 * invisible buttons over the boxes that open the link's URL. Underlines are textured with the '*'
 * glyph, which Awake and font material changes keep requested in the font texture.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using System;

/// <summary>
/// http://forum.unity3d.com/threads/6703-Simple-Link
/// </summary>
[RequireComponent(typeof(Text))]
public class HyperLink : BaseMeshEffect
{
	private struct LinkInfo
	{
		public string url;
		public int startCharIndex;
		public int endCharIndex;
		public List<SegmentInfo> segmentInfos;
	}

	private struct SegmentInfo
	{
		public int startCharIndex;
		public int endCharIndex;
		public float xMin;
		public float yMin;
		public float xMax;
		public float yMax;
	}

	/// <summary>
	/// Group 2 holds the optional href value and group 3 the link text between the opening and
	/// closing zero-width quad tags; matching is lazy, so each link ends at the nearest closing
	/// tag.
	/// </summary>
	static private readonly Regex m_HyperLinkStartRegex = new Regex(@"<quad width=0 s=0( href=(.+?))?\/>(.*?)<quad width=0 s=1\/>");
	
	/// <summary>
	/// Vertical distance in mesh units beyond which two characters count as being on different
	/// lines.
	/// </summary>
	private const int lineHeight = 20;
	
	private bool _updateLink = false;
	/// <summary>
	/// Static buffers shared by every instance; ModifyMesh clears verts before filling it, and data
	/// is overwritten for each underline quad.
	/// </summary>
	static private readonly List<UIVertex> verts = new List<UIVertex>();
	static private readonly UIVertex[] data = new UIVertex[4];
	
	public Text text; // 脚注的text
	// 新手引导用 字体下方划线
	public float LineOffset = 0f; // 根据新手引导的 view 调整
	public float LineThickness = 2f;

	private List<LinkInfo> _linkInfos = new List<LinkInfo>();
	/// <summary>
	/// Pool of link buttons: disabled buttons are free and SpawnLinkButton reuses them before
	/// creating new ones.
	/// </summary>
	private readonly List<Button> _linkButtons = new List<Button>();
	
	protected HyperLink(){}
	
	protected override void Awake()
	{
		base.Awake();
		text = GetComponent<Text>();
		if (text.font == null)
		{
			Debug.LogWarning("Text.font is null");
			return;
		}

		text.RegisterDirtyMaterialCallback(this.OnFontMaterialChanged);
		
		// Requesting '*' in the font texture lets GetUnderlineCharUV look up its UV; when the font
		// is null, this step and the callback registration are both skipped.
		text.font.RequestCharactersInTexture("*", text.fontSize, text.fontStyle);
	}
	
	protected override void OnDestroy()
	{
		text.UnregisterDirtyMaterialCallback(this.OnFontMaterialChanged);
		base.OnDestroy();
	}
	
	private void OnFontMaterialChanged()
	{
		text.font.RequestCharactersInTexture("*", text.fontSize, text.fontStyle);
	}
	
	private Vector2 GetUnderlineCharUV()
	{
		const char ch = '*';
		CharacterInfo tempChar;
		if (text.font.GetCharacterInfo(ch, out tempChar, text.fontSize, text.fontStyle))
		{
			// Averaging the four corner UVs gives the centre of the glyph in the font texture, so
			// the underline quad samples that one point.
			return (tempChar.uvBottomLeft +tempChar.uvBottomRight + tempChar.uvTopLeft + tempChar.uvTopRight) * 0.25f;
		}
		
		// if failed, maybe just changed the font
		OnFontMaterialChanged();
		// Retry if failed, since we have called RequestCharactersInTexture in OnFontMaterialChanged
		if (text.font.GetCharacterInfo(ch, out tempChar, text.fontSize, text.fontStyle))
		{
			return (tempChar.uvBottomLeft +tempChar.uvBottomRight + tempChar.uvTopLeft + tempChar.uvTopRight) * 0.25f;
		}
		
		Debug.LogWarning("GetCharacterInfo failed");
		// Zero UV when the glyph still cannot be found after re-requesting it.
		return Vector2.zero;
	}
	
	private void Update()
	{
		// ModifyMesh only raises the flag; the buttons are laid out here, at most once per Update
		// however many rebuilds happened.
		if (_updateLink)
		{
			_updateLink = false;
			MakeHyperLinkClickable();
		}
	}
	
	private void MakeHyperLinkClickable()
	{
		if (!Application.isPlaying)
		{
			return;
		}
		
		// Every button is released first, so buttons not reused by the links below stay disabled
		// and cannot be clicked.
		for (int i = 0; i < _linkButtons.Count; i++)
		{
			_linkButtons[i].enabled = false;
		}
		
		for (int i = 0; i < _linkInfos.Count; i++)
		{
			LinkInfo hrefInfo = _linkInfos[i];
			if (string.IsNullOrEmpty(hrefInfo.url))
			{
				continue;
			}
			// Copied into a local so each listener captures its own link's URL.
			string url = hrefInfo.url;
			UnityAction action = () => { Application.OpenURL(url); };
			for (int j = 0; j < hrefInfo.segmentInfos.Count; j++)
			{
				SegmentInfo segmentInfo = hrefInfo.segmentInfos[j];
				float xMin = segmentInfo.xMin;
				float yMin = segmentInfo.yMin;
				float xMax = segmentInfo.xMax;
				float yMax = segmentInfo.yMax;
				Button linkButton = SpawnLinkButton();
				if (linkButton != null)
				{
					linkButton.enabled = true;
					linkButton.onClick.RemoveAllListeners();
					linkButton.onClick.AddListener(action);
					RectTransform rect = linkButton.transform as RectTransform;
					// Mesh positions are relative to the Text's pivot; this shift gives positions
					// relative to its centre, e.g. width 200 and pivot x 0 give -100, so a box
					// centred at x 10 is placed at -90.
					float graphicOriginX = text.rectTransform.rect.width * (text.rectTransform.pivot.x - 0.5f);
					float graphicOriginY = text.rectTransform.rect.height * (text.rectTransform.pivot.y - 0.5f);
					rect.anchoredPosition = (new Vector2(xMin + xMax, yMin + yMax)) * 0.5f + new Vector2(graphicOriginX, graphicOriginY);
					rect.sizeDelta = new Vector2(xMax - xMin, yMax - yMin);
				}
			}
		}
	}
	
	private Button SpawnLinkButton()
	{
		for (int i = 0; i < _linkButtons.Count;i++)
		{
			if (!_linkButtons[i].enabled)
			{
				return _linkButtons[i];
			}
		}
		// UIRaycast draws nothing but receives raycasts, so the new Button is clickable yet
		// invisible.
		GameObject buttonObj = new GameObject("HyperLink");
		buttonObj.AddComponent<UIRaycast>();
		Button linkButton = buttonObj.AddComponent<Button>();
		buttonObj.transform.SetParent(transform);
		buttonObj.transform.localPosition = Vector3.zero;
		buttonObj.transform.localScale = Vector3.one;
		
		_linkButtons.Add(linkButton);
		return linkButton;
	}
	
	/// <summary>
	/// LinkInfo is passed by value, but segmentInfos is a shared list reference, so the segments
	/// added here are seen by the caller.
	/// </summary>
	private void SplitMultilineSegment(LinkInfo linkInfo, List<UIVertex> verts)
	{
		linkInfo.segmentInfos.Clear();
		int idx = linkInfo.startCharIndex;
		int endIdx = linkInfo.endCharIndex;
		
		// Indices are checked against the stream, since the start uses vertex 4 and the end vertex
		// 2 of a character's six.
		if (idx * 6 + 4 >= verts.Count || endIdx * 6 + 2 >= verts.Count)
		{
			return;
		}
		while (idx < endIdx)
		{
			Vector3 tempPos = verts[idx * 6 + 4].position;
			Vector3 endPos = verts[endIdx * 6 + 2].position;
			// endIdx walks back until its vertex is within lineHeight of the start, e.g. link
			// characters 10 to 25 wrapping after 17 give segment 10 to 17, then 18 to 25 on the
			// next pass.
			while (Mathf.Abs(tempPos.y - endPos.y) > lineHeight && idx < endIdx)
			{
				endIdx--;
				endPos = verts[endIdx * 6 + 2].position;
			}
			
			SegmentInfo segmentInfo = new SegmentInfo();
			segmentInfo.startCharIndex = idx;
			segmentInfo.endCharIndex = endIdx;
			segmentInfo.xMin = Single.MaxValue;
			segmentInfo.yMin = Single.MaxValue;
			segmentInfo.xMax = Single.MinValue;
			segmentInfo.yMax = Single.MinValue;
			// The box takes xMin and yMax from each character's vertex 0 and xMax and yMin from
			// its vertex 2.
			for (int i = segmentInfo.startCharIndex; i <= segmentInfo.endCharIndex; i++)
			{
				Vector3 leftBottom = verts[i * 6].position;
				Vector3 topRight = verts[i * 6 + 2].position;
				if (leftBottom.x < segmentInfo.xMin)
				{
					segmentInfo.xMin = leftBottom.x;
				}
				if (leftBottom.y > segmentInfo.yMax)
				{
					segmentInfo.yMax = leftBottom.y;
				}
				if (topRight.x > segmentInfo.xMax)
				{
					segmentInfo.xMax = topRight.x;
				}
				if (topRight.y < segmentInfo.yMin)
				{
					segmentInfo.yMin = topRight.y;
				}
			}
			linkInfo.segmentInfos.Add(segmentInfo);
			
			idx = endIdx + 1;
			endIdx = linkInfo.endCharIndex;
		}
	}

	//在文字底下画线
	void DrawUnderLine(LinkInfo linkInfo, List<UIVertex> verts, VertexHelper vh)
	{
		for (int i = 0; i < linkInfo.segmentInfos.Count; i++)
		{
			var segmentInfo = linkInfo.segmentInfos[i];
			int idx = segmentInfo.startCharIndex * 6 +4;
			int endIdx = segmentInfo.endCharIndex * 6 +2;
			if (idx >= verts.Count || endIdx >= verts.Count)
			{
				continue;
			}
			
			// The end vertex's colour is the default; the first character whose vertices 1 and 2
			// differ by more than 4 units in y supplies the colour instead.
			Color lineColor =  verts[endIdx].color;
			for (int j = segmentInfo.startCharIndex ; j <= segmentInfo.endCharIndex ; j++)
			{
				float y1 = verts[j * 6 + 1].position.y;
				float y2 = verts[j*6 + 2].position.y;
				
				if(Mathf.Abs(y1-y2)>4)
				{
					lineColor = verts[j * 6 + 2].color;
					break;
				}
			}
			
			//画底线 左下，右下，右上，左上
			Vector3 lb = verts[idx].position;
			Vector3 rb = verts[endIdx].position;
			
			// Both ends use the lower of the two y values, so the underline stays level.
			float unifyY = Mathf.Min(lb.y, rb.y);
			lb.y = rb.y = unifyY;
			
			var v = UIVertex.simpleVert;
			v.color = lineColor;
			v.uv0= GetUnderlineCharUV();
			v.position = new Vector3(lb.x, lb.y - LineOffset, 0);
			data[0] = v;
			
			v.position = new Vector3(rb.x, rb.y - LineOffset, 0);
			data[1] = v;
			
			v.position = new Vector3(rb.x, rb.y - LineThickness - LineOffset, 0);
			data[2] = v;
			
			v.position = new Vector3(lb.x, lb.y - LineThickness - LineOffset, 0);
			data[3] = v;
			
			vh.AddUIVertexQuad(data);
		}
	}
	
	public override void ModifyMesh(VertexHelper vh)
	{
		try
		{
		// The link list is rebuilt on every mesh modification, so links removed from the text
		// disappear.
		_linkInfos.Clear();
		verts.Clear();
		vh.GetUIVertexStream(verts);
		if (verts.Count == 0)
		{
			return;
		}
		
		MatchCollection hrefStarts = m_HyperLinkStartRegex.Matches(text.text);
		for (int i = 0; i < hrefStarts.Count; i++)
		{
			Match match = hrefStarts[i];
			if (match.Groups.Count > 3)
			{
				LinkInfo hrefInfo = new LinkInfo();
				hrefInfo.startCharIndex = match.Groups[3].Index;
				// endCharIndex is Index plus Length, one past the link text, which is the first
				// character of the closing tag.
				hrefInfo.endCharIndex = match.Groups[3].Index + match.Groups[3].Length;
				
				// Links whose characters have no vertices in the stream are skipped entirely.
				if (hrefInfo.startCharIndex * 6 + 4 >= verts.Count ||  hrefInfo.endCharIndex * 6 + 4 >= verts.Count)
				{
					continue;
				}
				hrefInfo.url = match.Groups[2].Value;
				hrefInfo.segmentInfos = new List<SegmentInfo>();

				SplitMultilineSegment(hrefInfo, verts);
				_linkInfos.Add(hrefInfo);
			}
		}
			
		for (int i = 0; i < _linkInfos.Count; i++)
		{
			DrawUnderLine(_linkInfos[i], verts, vh);
		}
		
		// Buttons are repositioned on the next Update from the boxes found in this pass.
		_updateLink = true;
		}
		catch(Exception ex)
		{
			// Any exception is logged, which leaves the mesh as modified up to that point instead
			// of failing the rebuild.
			MTDebug.LogErrorFormat("[HyperLink] message:{0}, stackTrace:{1}", ex.Message, ex.StackTrace);
		}
	}
}
