/*
 * Keeps the prop price table in a lazily created singleton. Init reads the PropPay config, takes
 * its first top-level object and turns each child into a PropPayItem with integer id, type, num
 * and price. GetPropPayItem then searches that list, and it returns null until Init has filled the
 * list.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

[System.Serializable]
public class PropPayItem
{
    public int id;
    public int type;
    public int num;
    public int price;

    public override string ToString(){
        return string.Format("[PropPayItem] id = {0}, type = {1}, num = {2}, price = {3}", id, type, num, price);
    }
}

public class PropPayConfig
{
    private static PropPayConfig _instance;
    /// <summary>
    /// Created on first access; the private constructor makes this the only way to get an instance.
    /// </summary>
    public static PropPayConfig Current
    {
        get
        {
            if(_instance == null)
            {
                _instance = new PropPayConfig();
            }

            return _instance;
        }
    }

    private PropPayConfig()
    {

    }

    /// <summary>
    /// Stays null until Init finds at least one row; each such Init call replaces it with a new
    /// list.
    /// </summary>
    public List<PropPayItem> items;

    /// <summary>
    /// Linear search that returns the first item matching both id and type, or null if none matches
    /// or the list is unset.
    /// </summary>
    public PropPayItem GetPropPayItem(int id, int type)
    {
        if(this.items != null)
        {
            for (int i = 0; i < this.items.Count; i ++ )
            {
                PropPayItem p = this.items[i];
                if(p.id == id && p.type == type)
                {
                    return p;
                }
            }
        }
        
        return null;
    }

    public void Init()
    {
        string fileName = ConfEnumsFileEnum.PropPay.ToString();
        var conf = QuabeRex.Singleton<GameConfig>.Instance.GetConfig(fileName);
        Dictionary<string, MTJSONObject> dicts = conf.dict;
        if (dicts != null)
        {
            // A count other than one only logs an error, and Init then goes on to read the first
            // entry.
            if (dicts.Count != 1)
            {
                MTDebug.LogError("PropPayConfig::Init: Config should has only one object.");
            }
            var dictsRow = dicts.GetEnumerator();
            dictsRow.MoveNext();
            // Each value in this object is one item row; the string key of each row is not read.
            var items = dictsRow.Current.Value.dict;
            if (items.Count > 0)
            {
                this.items = new List<PropPayItem>(items.Count);
                dictsRow = items.GetEnumerator();
                while (dictsRow.MoveNext())
                {
                    Dictionary<string, MTJSONObject> d = dictsRow.Current.Value.dict;
                    PropPayItem item = new PropPayItem();
                    // Each .i value is cast to int; a row missing any of the four keys makes the
                    // dictionary indexer throw.
                    item.id = (int)d[KeyPropPayEnum.id.ToString()].i;
                    item.type = (int)d[KeyPropPayEnum.type.ToString()].i;
                    item.num = (int)d[KeyPropPayEnum.num.ToString()].i;
                    item.price = (int)d[KeyPropPayEnum.price.ToString()].i;

                    this.items.Add(item);
                }
            }
            else
            {
                MTDebug.LogError("PropPayConfig::Init: Config has no items.");
            }
        }
        else
        {
            MTDebug.LogError("PropPayConfig::Init: Config is null.");
        }
    }
}
