using System.Linq;
using SelmeRel.WordsWithFam;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LevelDataTests
{
    [Fact]
    public void LevelLayoutReadsAsSixWorldsOfFiveSubWorlds()
    {
        WordWithFamSettings.LoadLevelData();

        Assert.Equal(6, WordWithFamSettings.SETTINGS_WorldData.Count);
        Assert.All(WordWithFamSettings.SETTINGS_WorldData, w => Assert.Equal(5, w.SubWorldList.Count));
        Assert.Equal("FIRE", WordWithFamSettings.SETTINGS_WorldData[0].SubWorldList[0].SubWorldName);
        Assert.Equal(new[] { "wag", "swag", "was" }, WordWithFamSettings.SETTINGS_WorldData[0].SubWorldList[0].LevelList[0].ValidWords);
    }
}
