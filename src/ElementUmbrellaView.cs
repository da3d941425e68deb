/*
 * Shows umbrella color pieces on a Spine skeleton. Slot and attachment names are built from a
 * prefix chosen by sub type plus the integer value of each ElementColor.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine;
using Spine.Unity;



public class ElementUmbrellaView
{
	SkeletonAnimation _anim;
	string _animPrefix;

	public ElementUmbrellaView(SkeletonAnimation anim, int elemSubType)
	{
		_anim = anim;

		// A sub type above 3 gives 7, 2 or 3 gives 6, and anything else gives 5; for example, sub
		// type 2 builds "yusan6_".
		int index = 0;
		if (elemSubType > 3)
		{
			index = 7;
		}
		else if (elemSubType > 1)
		{
			index = 6;
		}
		else
		{
			index = 5;
		}
		_animPrefix = "yusan" + index + "_";
	}
	
	public void ShowColor(List<ElementColor> colors)
	{
		for (int i = 0; i < colors.Count; i ++)
		{
			string itemName = _animPrefix + (int)colors[i];
			_anim.Skeleton.SetAttachment(itemName, itemName);
		}
	}

	public void Reset(bool init = false)
	{
		if (init)
		{
			_anim.Skeleton.SetToSetupPose();
		}

		for (int i = 1; i <= 7; i ++)
		{
			string name = _animPrefix + i;
			Slot slot = _anim.Skeleton.FindSlot(name);
			if (slot != null)
			{
				slot.Attachment = null;
			}
			if (init)
			{
				Slot slot2 = _anim.Skeleton.FindSlot(name + "s");
				if (slot2 != null)
				{
					slot2.Attachment = null;
				}
			}
		}
	}
	
	public void UpdateView(List<ElementColor> umbrellaColor, int actualCount)
	{
		Reset(false);
		for (int i = 0; i < actualCount; i ++)
		{
			int colorIndex = (int)umbrellaColor[i];
			string itemName = _animPrefix + colorIndex;
			// Puts the plain-named attachment into the "s" slot for the first actualCount colors,
			// so actualCount must not exceed the list length.
			_anim.Skeleton.SetAttachment(itemName + "s", itemName);
		}
	}
}
