/*
 * Loads every WeightClassData through GameData and checks the Station row's prefab name, display
 * name and XP value; Single throws if Station appears no times or more than once.
 */
using System.Linq;
using JALNERO.Core;
using JALNERO.Data;
using Xunit;

namespace Game.Tests
{
    public class GameDataTests
    {
        [Fact]
        public void WeightClassTableParsesThroughGameData()
        {
            var station = GameData.loadAll<WeightClassData>().Single(d => d.enumName == WeightClass.Station);

            Assert.Equal("WeightClasses/station", station.prefabName);
            Assert.Equal("Station", station.displayName);
            Assert.Equal(500, station.xpValue);
        }
    }
}
