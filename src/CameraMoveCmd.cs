/*
 * Moves the grid camera through a series of points and finishes when the camera reports the move
 * complete. The completion handler removes itself before calling Done, so a later camera move
 * cannot end this command again.
 */
using UnityEngine;

public class CameraMoveCmd : BaseCommand
{
    private GridCameraPointConfig[] neadToPassedPoints;
    public CameraMoveCmd(
        params GridCameraPointConfig[] neadToPassPoints)
    {
        this.neadToPassedPoints = neadToPassPoints;
    }

    public override void Start()
    {
        base.Start();
        GridCamera.current.LookAtSequence(neadToPassedPoints);
        GridCamera.current.MoveCompleteEvent += this.CameraMoveComplete; ;
    }

    private void CameraMoveComplete(Vector3 pos)
    {
        GridCamera.current.MoveCompleteEvent -= this.CameraMoveComplete;
        this.Done();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
    }

    public override string ToString()
    {
        return "CameraMoveCmd";
    }
    protected override void Done()
    {
        base.Done();
    }
}
