/*
 * Holds every tree, the shared water pool and the last activity id under the key
 * "spring_tree_data". Saving writes all of them with each tree's own JSON, while loading does not
 * read the given JSON and calls Reset.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

public class SpringTreeDataModel : IDataModel
{
	private UserModel _user;
	public List<SpringTreeInfo> trees = new List<SpringTreeInfo>();
	public int waterCount { get; set; }
	public int lastActivityId { get; set; }

	public string GetMainKey()
	{
		return "spring_tree_data";
	}

	public DataModelPriority GetPriority()
	{
		return DataModelPriority.Low;
	}

	public void SetUserModel(UserModel user)
	{
		_user = user;
	}

	public MTJSONObject SerializeToJson(UserDataSerializeType type)
	{
		MTJSONObject root = MTJSONObject.CreateDict();
		root.Add("waterCount", this.waterCount);
		root.Add("lastActivityId", this.lastActivityId);
		MTJSONObject treeList = MTJSONObject.CreateList();
		root.Add("trees", treeList);
		for (int i = 0; i < trees.Count; i++)
		{
			MTJSONObject treeJson = trees[i].SerializeToJson();
			treeList.Add(treeJson);
		}
		return root;
	}

	public void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type)
	{
		Reset();
	}

	public void Reset()
	{
		// Clears only when a user model has been set and it is the current user; otherwise the
		// data is left as it is.
		if (_user != null && _user.CurrUser)
		{
			trees.Clear();
			lastActivityId = 0;
			waterCount = 0;
		}
	}

	public void ChangeUID()
	{
	}

	/// <summary>
	/// Returns the first tree of the given type, or null when there is none.
	/// </summary>
	public SpringTreeInfo GetTree(SpringTreeType treeType)
	{
		for (int i = 0; i < trees.Count; i++)
		{
			if (trees[i].treeType == treeType)
			{
				return trees[i];
			}
		}
		return null;
	}
}
