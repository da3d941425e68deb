/*
 * Command for the broom prop at one grid cell. Start plays the sound, a sprite animation and a
 * particle effect at the cell. Update counts down PROP_BROOM_TIME, then shakes the camera and
 * queues a cross-shaped striped elimination there. Done follows two updates later.
 */
using UnityEngine;
using QuabeRex.Actions;

public class UseBroomCmd : BaseCommand
{
    protected GridModel _gridModel;
    protected Grid _gridView;

    private int _targetRow;
    private int _targetCol;
    private float _delay;
    /// <summary>
    /// 0 counts the delay down, 1 waits one update, and any higher value ends the command.
    /// </summary>
    private int _step;

    public UseBroomCmd(int row, int col)
    {
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _targetRow = row;
        _targetCol = col;
        _delay = GameConfig.PROP_BROOM_TIME;
        _step = 0;
    }

    public override void Start()
    {
        base.Start();

        PlayBroomAnim();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        if (_step == 0)
        {
            _delay -= deltaTime;

            // Example: with a delay of 0.5 and updates of 0.2, the values go 0.3, 0.1, -0.1, so
            // the third update triggers the boom; a delay landing exactly on 0 waits one more
            // update.
            if (_delay < 0)
            {
                StartBoom();

                _step = 1;
            }
        } 
        else if (_step == 1)
        {
            ++_step;
        }
        else
        {
            Done();
        }
    }

    private void PlayBroomAnim()
    {
        SoundManager.Instance.UsePropBroom();

        GameObject go = null;
        GameObject particle = null;
        float delay = 0;
        float particleDelay = 0;
        float depth = 0;
		float particleDepth = -1f;

		// Both effects sit under one parent, so the parent's delayed destroy (7) removes the
		// particle before its own destroy (14) runs.
		GameObject parent = new GameObject("parent");
		go = AssetUtility.CreateUsePropAnim("item3", "strike");
		delay = 1.5f;
		particleDelay = 14f;
		particle = AssetUtility.InstantiatePrefab("Effects/Particle/items/item_2_bomb", true, true, true);
        
		go.transform.SetParent(parent.transform);
		particle.transform.SetParent(parent.transform);
		parent.RunActions(new MTDelayTime(7), new MTDestroy(0f));
		go.RunActions(new MTDelayTime(delay), new MTDestroy(0f));
        
		Transform parentTransform = EffectController.Current.gridEffectsHolder;
		Transform transform = go.transform;
		transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		transform.localPosition = new Vector3(_targetCol, _targetRow, depth);
		// The parent sits at the holder's origin, so column and row become the children's x and y
		// directly.
		parent.transform.SetParent(parentTransform);
		parent.transform.localScale = Vector3.one;
		parent.transform.localPosition = Vector3.zero;
        
		particle.RunActions(new MTDelayTime(particleDelay), new MTDestroy(0f));
		Transform particleTransform = particle.transform;
		particleTransform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		particleTransform.localPosition = new Vector3(_targetCol, _targetRow, particleDepth);
    }

    private void StartBoom()
    {
        CameraShake.Current.StartShake(0);
        var cmd = new ElimStripedCmd(_targetRow, _targetCol, BombType.Cross, ElementColor.None, null, true, ElimSource.Broom);
        Engine.Instance.AddCommond(cmd, 0.2f, false);
    }

    protected override void Done()
    {
        base.Done();
    }
}
