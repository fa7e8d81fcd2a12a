using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Egg.Tests
{
    public class StorageTests : EngineTest
    {
        [Fact]
        public void PlayerPrefsSurviveARestartOfTheEngine()
        {
            PlayerPrefs.SetString("settingsData", "{\"a\":1}");
            PlayerPrefs.SetInt("PlayerDisconnected", 1);
            PlayerPrefs.Save();

            Engine.Reset();
            Engine.DataPath = dataPath;

            Assert.Equal("{\"a\":1}", PlayerPrefs.GetString("settingsData"));
            Assert.Equal(1, PlayerPrefs.GetInt("PlayerDisconnected"));
            Assert.False(PlayerPrefs.HasKey("GhostFiles"));
        }

        [Fact]
        public void JsonDocumentRoundTripsWithNestedNodes()
        {
            JSONNode root = JSON.Parse("{\"settings\":{\"language\":\"NOR\",\"playSound\":true},\"levels\":[{\"levelID\":\"a \\\"b\\\"\",\"highscoreTime\":-1.5}]}");
            root["stats"]["numCoins"].AsInt = 7;

            JSONNode copy = JSON.Parse(root.ToString());

            Assert.Equal("NOR", (string)copy["settings"]["language"]);
            Assert.True(copy["settings"]["playSound"].AsBool);
            Assert.Equal("a \"b\"", copy["levels"][0]["levelID"].Value);
            Assert.Equal(-1.5f, copy["levels"][0]["highscoreTime"].AsFloat);
            Assert.Equal(7, copy["stats"]["numCoins"].AsInt);
            Assert.True(copy["missing"] == null);
        }
    }
}
