namespace fenlarix.rip
{
    /// <summary>
    /// Every compound the IngredientStore defines. The order is the order of IngredientStore's
    /// table of all ingredients, which is indexed by these values: commons, uncommons, rares,
    /// legendaries, exotics, then the ruined (junk) solution.
    /// </summary>
    public enum IngredientIndex
    {
        EssenceofPrimrose,
        OilofAlmond,
        OilofApricotKernel,
        LadysMantle,
        LemonVerbina,
        OilofMarigold,
        EssenceofLavender,
        RoseHipExtract,
        LicoriceRoot,
        CrushedBayleaf,
        Anise,
        ValarianRoot,
        WainwrightsTincture,
        StBarnabusExtract,
        ElixirofConstantinople,
        BrowningSolution,
        Eupepsia,
        JohnstonsWonderfulPanacea,
        EuclidesMedicine,
        GoldsmithsUniversalRemedy,
        KellysAquaVitae,
        DanishCure,
        FathersTyrellsCatholicon,
        StFrancisMedicament,
        GrannyBeatonsRestorative,
        TyrociniumPharmaceticum,
        OxenhamReplenisher,
        AstaLuxCorrective,
        GreekFormula,
        ClarkStanleysFamousLinament,
        DrKaufmannsSulphurInvigorant,
        BertramsLiquidLeeches,
        MillersAntisepticMixture,
        RuinedSolution
    }
}
