/// <summary>
/// Single-method hook that receives the frame's unscaled delta time.
/// </summary>
public interface IPromotionUpdateHandler
{
    void Update(float unscaledDeltaTime);
}
