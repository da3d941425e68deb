/*
 * Rotates a nozzle view to face its model's direction and plays a launch effect that sends a
 * bubble upward. UpdateView only refreshes the rotation from the model. ShowPopAnim plays the
 * "launch" animation, then spawns a shrunken bubble parented to the nozzle plus a separate
 * particle effect in world space. Both rise one unit after the same delay and are destroyed when
 * their action sequences end. Both methods assume the model is an OutBubbleNozzleModel.
 */
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class OutBubbleNozzle : ItemView
{
    #region public properties

    public OutBubbleNozzleModel nozzle
    {
        get { 
            // The as cast yields null for any other model type, so reading direction from it would
            // then throw.
            return this._model as OutBubbleNozzleModel;
        }
    }

    #endregion

    
    #region ItemView implementation

    public override void UpdateView()
    {
        this.OnDirectionChange();
    }

    #endregion

    #region private method

    private void OnDirectionChange()
    {
        Vector2 direction = this.nozzle.direction;

        Vector3 rotation = new Vector3(0.0f, 0.0f, 0.0f);

        // Up, or any unmatched direction, keeps a zero rotation; left is 90 and right is 270 about
        // z.
        if (direction == Vector2.down)
        {
            rotation.z = 180.0f;
        }
        else if (direction == Vector2.left)
        {
            rotation.z = 90.0f;
        }
        else if (direction == Vector2.right)
        {
            rotation.z = 270.0f;
        }

        this.transform.localEulerAngles = rotation;
    }

    #endregion

    #region public method

    public void ShowPopAnim()
    {
        float offsetY = 1.0f;

        Vector3 startPos = new Vector3(0.0f, 0.0f, -0.01f);

        Vector3 endPos = new Vector3(0.0f, offsetY, startPos.z);

        this.ShowAnim("launch", false, 0.0f);

        float delayTime = 0.1f;

        // With delayTime 0.1, the move takes 0.3 seconds, so both effects finish their rise 0.4
        // seconds after launch.
        float moveDuration = 0.4f - delayTime;

        {
            GameObject heart = AssetUtility.CreateBubble(true);

            Vector3 scale = heart.transform.localScale;

            float fromScale = 0.1f;

            // The bubble starts at a tenth of its scale, and the scale factor passed below is 1 /
            // 0.1 = 10.
            heart.transform.localScale = new Vector3(scale.x * fromScale, scale.y * fromScale, scale.z * fromScale);

            heart.transform.localPosition = startPos;

            QuabeRex.Actions.MTSpawn spawnAction = new QuabeRex.Actions.MTSpawn(
                new QuabeRex.Actions.MTMoveTo(moveDuration, endPos),
                new QuabeRex.Actions.MTScaleBy(moveDuration, 1 / fromScale)
            );

            heart.RunActions(
                new QuabeRex.Actions.MTDelayTime(delayTime),
                spawnAction,
                new QuabeRex.Actions.MTDestroy()
            );

            this.transform.AddChild(heart.transform);
        }

        // Zeroing z keeps the particle's world-space target straight above the nozzle at its own
        // depth.
        startPos.z = 0.0f;
        endPos.z = 0.0f;

        {
            GameObject heart = AssetUtility.InstantiatePrefab("Effects/Particle/Bubble/bubble_flying");

            heart.transform.position = this.transform.position;

            // The particle waits 0.1 seconds more than the bubble before being destroyed.
            heart.RunActions(
                new QuabeRex.Actions.MTDelayTime(delayTime),
                new QuabeRex.Actions.MTMoveTo(moveDuration, this.transform.position + endPos, true),
                new QuabeRex.Actions.MTDelayTime(0.1f),
                new QuabeRex.Actions.MTDestroy()
            );
        }
    }

    #endregion
}
