using System;
using System.IO;
using System.Reflection;
using QuabeRex.Utils;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class UserTests
{
    // GameManager keeps its save key private; the test reads the very key GameManager uses.
    private static string SaveKey
    {
        get
        {
            FieldInfo field = typeof(GameManager).GetField("mtcryKey", BindingFlags.NonPublic | BindingFlags.Static);
            return (string)field.GetRawConstantValue();
        }
    }

    [Fact]
    public void NewUserSavedAndReadBackKeepsCoinsAndLevel()
    {
        string saveDir = Path.Combine(Path.GetTempPath(), "user-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(saveDir);
        Environment.SetEnvironmentVariable("GAME_SAVE_DIR", saveDir);
        try
        {
            // A new install, as GameManager.InitUser makes it when there is no user.db.
            UserModel user = UserModel.Create(true, null, UserDataDeserializeType.Local);
            int startCash = user.Cash;
            user.AddCash(250, TrackGotSource.Cheat);
            Assert.True(user.ReduceCash(50, UseCashSourceType.Cheat));
            user.LevelStatus.Reset(7);
            user.AddProp(PropsType.Spoon, 3, TrackGotSource.Cheat);

            // Saved as GameManager.SaveData does.
            string path = Application.persistentDataPath + "/user.db";
            string content = user.SerializeToJson(UserDataSerializeType.Local).ToString();
            FileUtil.SafeWriteAllBytes(path, MTXxtea.MTXXTea.Encrypt(content, SaveKey));

            // Read back as GameManager.InitUser does.
            byte[] saved = FileUtil.SafeReadAllBytes(Application.persistentDataPath + "/user.db");
            MTJSONObject json = StringUtil.DeserializeFromStringToMTJson(MTXxtea.MTXXTea.DecryptToString(saved, SaveKey));
            UserModel loaded = UserModel.Create(true, json, UserDataDeserializeType.Local);

            Assert.Equal(startCash + 200, loaded.Cash);
            Assert.Equal(6, loaded.CurrMaxLevel);
            Assert.Equal(3, loaded.GetProp(PropsType.Spoon, true));
            Assert.Equal(user.devId, loaded.devId);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_SAVE_DIR", null);
            Directory.Delete(saveDir, true);
        }
    }

    [Fact]
    public void SpendingMoreCoinsThanOwnedSpendsNothing()
    {
        UserModel user = UserModel.Create(false, null, UserDataDeserializeType.Local);
        int cash = user.Cash;
        Assert.False(user.ReduceCash(cash + 1, UseCashSourceType.Cheat));
        Assert.Equal(cash, user.Cash);
    }
}
