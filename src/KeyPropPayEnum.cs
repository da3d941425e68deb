/// <summary>
/// PropPayConfig.Init uses the ToString names of id, type, num and price as row keys, so renaming
/// them breaks parsing.
/// </summary>
public enum KeyPropPayEnum
{
    key,
    id,
    type,
    num,
    price
}
