using System.Linq;
using JALNERO.Core;
using JALNERO.Data;
using Xunit;

namespace Game.Tests
{
    public class GameDataTests
    {
        [Fact]
        public void WeightClassTableLoadsThroughGameData()
        {
            WeightClassData.list.Clear();
            WeightClassData.listByEnum.Clear();

            WeightClassData.init();

            WeightClassData station = WeightClassData.getFromEnum(WeightClass.Station);
            Assert.Equal("WeightClasses/station", station.prefabName);
            Assert.Equal(500, station.xpValue);
            Assert.Same(station, WeightClassData.list["WeightClasses/station"]);
        }
    }
}
