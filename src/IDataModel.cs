/*
 * Declares a keyed, prioritised data model that can be reset, bound to a user and round-tripped
 * through JSON.
 */
using QuabeRex.Utils;

public interface IDataModel
{
	string GetMainKey();
	DataModelPriority GetPriority();
	void SetUserModel(UserModel user);
	MTJSONObject SerializeToJson(UserDataSerializeType type);
	void DeserializeFromJson(MTJSONObject jsonData, UserDataDeserializeType type);
	void Reset();
	void ChangeUID();
}
