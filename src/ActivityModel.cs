/*
 * Holds the shared data of a timed activity and converts it to and from an MTJSONObject
 * dictionary. Subclasses supply Type and IsOpening, and the setters are protected, so only
 * subclasses and DeserializeFromJson change the values. Both methods use the same keys, but "type"
 * is written as the enum member name and never read back.
 */
using QuabeRex.Utils;

public abstract class ActivityModel
{
    public abstract ActivityType Type { get; }
    public abstract bool IsOpening { get; }

    public int Id { get; protected set; } = 0;
    public long OpenTime { get; protected set; } = 0;
    public long CloseTime { get; protected set; } = 0;
    public int Duration { get; protected set; } = 0;
    public int Level { get; protected set; } = 0;
    public MTJSONObject Furnitures { get; protected set; } = null;
    public string Task { get; protected set; } = null;

    public virtual MTJSONObject SerializeToJson()
    {
        var jo = MTJSONObject.CreateDict();
        jo.Add("activityID", this.Id);
        // GetName gives the member name text, not the numeric enum value.
        jo.Add("type", System.Enum.GetName(typeof(ActivityType), this.Type));
        jo.Add("level", this.Level);
        jo.Add("startAt", this.OpenTime);
        jo.Add("endAt", this.CloseTime);
        jo.Add("duration", this.Duration);
        jo.Add("furniture", this.Furnitures);
        jo.Add("task", this.Task);
        return jo;
    }

    public virtual void DeserializeFromJson(MTJSONObject data)
    {
        // A null argument leaves every current value unchanged rather than resetting it.
        if (data != null)
        {
            this.Id = data.GetInt("activityID");
            this.OpenTime = data.GetLong("startAt");
            this.CloseTime = data.GetLong("endAt");
            this.Duration = data.GetInt("duration");
            this.Level = data.GetInt("level");
            this.Furnitures = data.Get("furniture");
            this.Task = data.GetString("task");
        }
    }

    protected ActivityModel() { } // prevent create instance by other way.
}
