using QuabeRex.Utils;

/// <summary>
/// A wall between two cells. Stored as {"hp": n}; an hp of -1 marks a steady (unbreakable) wall.
/// </summary>
public class BorderConfig
{
    public int hp = 1;
    public bool isSteady;

    public void Deserialize(MTJSONObject json)
    {
        int value = json.GetInt("hp", 1);
        isSteady = value < 0;
        hp = isSteady ? 1 : value;
    }

    public void Serialize(MTJSONObject json)
    {
        json.Add("hp", isSteady ? -1 : hp);
    }
}
