/// <summary>
/// Single-method contract exposing one parameterless Remove call.
/// </summary>
public interface IRemove
{
    void Remove();
}
