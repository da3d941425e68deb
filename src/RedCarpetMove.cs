/*
 * Animates one red carpet piece: looping go and a sprite fade-in on enable, then a slide and fade
 * before it destroys itself.
 */
using UnityEngine;
using QuabeRex.Utils;
using Spine.Unity;
using Spine;
using QuabeRex.Actions;

public class RedCarpetMove:MonoBehaviour
{	
	public SpriteRenderer sprite;
	public SkeletonAnimation _anim;

	public bool isLeft ;
	public RedCarpetMove ()
	{
	}

	private void OnEnable()
	{
		_anim.AnimationName = "go";
		_anim.loop = true;
		gameObject.SetAlpha ( 1f);
		sprite.color = new Color (1, 1, 1, 0);
		sprite.gameObject.RunAction(new MTFadeIn(0.12f));

	}
	public void FadeAway()
	{
		var spawn = new MTSpawn (
			new MTFadeOut(0.1f),
			new MTMoveTo(0.1f, this.transform.localPosition + new Vector3(-0.2f, 0, 0), false));
		// Fades and slides 0.2 left over 0.1 s, then destroys the object.
		this.gameObject.RunActions (spawn, new MTDestroy());
	}
}
