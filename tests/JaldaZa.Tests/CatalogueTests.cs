using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CoreFramework;
using CoreFramework.Json;
using JaldaZa;
using Xunit;

public class CatalogueTests
{
    private static MetadataService CreateMetadata()
    {
        UnityEngine.EngineLoop.Reset();
        // As GameGlobalDirector sets it up.
        var metadata = new MetadataService();
        metadata.SetDefaultLoader(typeof(CharacterData), typeof(CharacterDataLoader));
        metadata.SetDefaultLoader(typeof(TrainingData), typeof(TrainingDataLoader));
        metadata.SetDefaultLoader(typeof(OutfitData), typeof(OutfitDataLoader));
        metadata.SetDefaultLoader(typeof(LeagueData), typeof(LeagueDataLoader));
        return metadata;
    }

    private static List<string> Files(string folder)
    {
        return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources/Metadata", folder), "*.json")
            .Select(Path.GetFileNameWithoutExtension).OrderBy(name => name).ToList();
    }

    [Fact]
    public void LoadersReadEveryFile()
    {
        MetadataService metadata = CreateMetadata();

        Assert.Equal(Files("Characters"), metadata.GetLoader<CharacterData>().GetAllIDs().OrderBy(id => id));
        Assert.Equal(Files("Leagues"), metadata.GetLoader<LeagueData>().GetAllIDs().OrderBy(id => id));
        Assert.Equal(Files("Trainings"), metadata.GetLoader<TrainingData>().GetAllIDs().OrderBy(id => id));
        Assert.Equal(Files("Outfits"), metadata.GetLoader<OutfitData>().GetAllIDs().OrderBy(id => id));

        LeagueData league = metadata.GetLoader<LeagueData>().GetItem("League00");
        Assert.Equal("League01", league.m_nextLeague);
        Assert.Equal(150, league.m_trainingPoints[TrainingIdentifiers.k_medium]);
        Assert.Equal(0.5f, league.m_tapTime);
        Assert.Equal(new List<int> { 1, 2 }, league.m_acceptedSuits);
        Assert.Null(metadata.GetLoader<LeagueData>().GetItem(league.m_nextLeague + "x"));

        TrainingData training = metadata.GetLoader<TrainingData>().GetItem("Train03");
        Assert.Equal("League01", training.m_league);
        Assert.Equal(0.7f, training.m_thresholds[1]);
        Assert.Equal(200, training.m_unlockCost.m_value);

        var outfits = (OutfitDataLoader)metadata.GetLoader<OutfitData>();
        OutfitData suit = outfits.GetItem(OutfitIdentifiers.k_typeSuit, 2);
        Assert.Equal(new List<int> { 1, 3 }, outfits.GetItem("Hair", 1).m_variants);
        Assert.False(suit.m_unlockData.IsFree());
        Assert.Equal(300, suit.m_unlockData.m_amount);
        Assert.Equal(2, outfits.GetItem("Hair", 1).m_colours.Count);
    }

    [Fact]
    public void CharacterQueriesSplitTheCast()
    {
        var characters = (CharacterDataLoader)CreateMetadata().GetLoader<CharacterData>();

        List<string> purchasable = characters.GetPurchasableCharacters().ConvertAll(data => data.m_id);
        List<string> fightable = characters.GetFightableCharacters().ConvertAll(data => data.m_id);
        Assert.Equal(new[] { "Model00" }, purchasable);
        Assert.Empty(purchasable.Intersect(fightable));
        Assert.Equal(characters.GetAllIDs().OrderBy(id => id), purchasable.Concat(fightable).OrderBy(id => id));

        List<CharacterData> league = characters.GetLeagueCharacters("League01");
        Assert.Equal(new[] { "Model03", "Model04" }, league.Select(data => data.m_id));
        Assert.True(league.Last().m_champion);

        // Loader order, not the order asked for; unknown ids are skipped.
        List<string> asked = characters.GetCharacters(new List<string> { "Model04", "Nobody", "Model01" }).ConvertAll(data => data.m_id);
        Assert.Equal(new[] { "Model01", "Model04" }, asked);
    }

    [Fact]
    public void MissingOptionalKeysTakeDefaults()
    {
        MetadataService metadata = CreateMetadata();

        // Model01 has no Purchasable, Champion, Scale or Cost.
        CharacterData character = metadata.GetLoader<CharacterData>().GetItem("Model01");
        Assert.False(character.m_purchasable);
        Assert.False(character.m_champion);
        Assert.Equal(1f, character.m_scale);
        Assert.True(character.m_cost.IsFree());
        Assert.Equal(100, character.m_basePrize);
        Assert.Equal(2, character.m_defaultOutfit.m_hairIndex);

        // Hair2 has no Unlock, Confidence, Variants or Colours.
        OutfitData hair = metadata.GetLoader<OutfitData>().GetItem("Hair2");
        Assert.True(hair.m_unlockData.IsFree());
        Assert.Equal(0, hair.m_confidence);
        Assert.Empty(hair.m_variants);
        Assert.Empty(hair.m_colours);
    }

    private sealed class NamesDirector : GlobalDirector
    {
        protected override void OnStartAddServicesState()
        {
            m_serviceSupplier.RegisterService<NameService>();
        }
    }

    [Fact]
    public void RandomNameIsForenameThenLastName()
    {
        UnityEngine.EngineLoop.Reset();
        new UnityEngine.GameObject("Director").AddComponent<NamesDirector>();

        var names = JsonWrapper.ParseJsonFromTextAsset(UnityEngine.Resources.Load<UnityEngine.TextAsset>("Names/RandomNames")).AsDictionary();
        string[] parts = GlobalDirector.Service<NameService>().GetRandomName().Split(' ');
        Assert.Equal(2, parts.Length);
        Assert.Contains(parts[0], names["Forenames"].AsList<string>());
        Assert.Contains(parts[1], names["LastNames"].AsList<string>());
    }
}
