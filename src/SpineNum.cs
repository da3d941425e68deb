/*
 * Displays a non-negative integer as a row of Spine skeletons, one digit skin per slot. Awake
 * clones the given skeleton into _lengthMax slots spaced by _offset. SetValue fills the slots
 * right to left.
 */
using UnityEngine;
using Spine.Unity;

public class SpineNum : MonoBehaviour {
	[SerializeField]
	SkeletonAnimation _anim;
	SkeletonAnimation[] _anims;

	[SerializeField]
	Vector3 _offset;

	[SerializeField, Range (1, 9)]
	int _lengthMax;

	public void SetValue (int value) {
		if(value < 0) { 
			return;
		}

		// Unused leading slots get skin "0": 42 in three slots shows 0, 4, 2. If digits remain
		// after the loop, every slot shows 9.
		for(int i = _anims.Length - 1; i >= 0; --i) { 
			int r = value % 10;
			value /= 10;
			_anims[i].Skeleton.SetSkin(r.ToString());
		}

		if(value > 0) { 
			for(int i = 0; i < _anims.Length; ++i) { 
				_anims[i].Skeleton.SetSkin("9");
			}
		}
	}

	void Awake() { 
		_anims = new SkeletonAnimation[_lengthMax];
		_anims[0] = _anim;
		for(int i = 1; i < _lengthMax; ++i) { 
			GameObject go = Instantiate(_anim.gameObject);
			Transform tr = go.transform;
			tr.SetParent(transform);
			tr.localPosition = _offset * i;
			tr.localScale = _anim.transform.localScale;
			tr.localRotation = _anim.transform.localRotation;
			_anims[i] = go.GetComponent<SkeletonAnimation>();
		}
	}
}
