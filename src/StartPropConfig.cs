/// <summary>
/// Plain holder of a type, a name and a float price, with no behaviour of its own.
/// </summary>
public class StartPropConfig {
  public StartPropType type;
  public string name;
  public float price;
}
