namespace Plugins.InsaneScatterbrain.MapGraph.DataSets
{
    /// <summary>The kinds of points of interest a map room holds, and the tags of the point-of-interest actions the
    /// player reports (PlayerStateBehaviour.OnPoiApplyed).</summary>
    public enum POIKeyStorage
    {
        Alchemist,
        Trader,
        Coach,
        Ultimater,
        Enchanter,
        Source,
        Fountain,
        PotionActived,
        ArtifactWasPaidTagKey,
        ModificationOnSaleWasPaidTagKey,
        UltimateBlacksmith,
        SimpleBlacksmith,
    }

    /// <summary>The kinds of fill points (props) a map room holds.</summary>
    public enum POFKeyStorage
    {
        CampfireSmall,
        CampfireMedium,
    }
}
