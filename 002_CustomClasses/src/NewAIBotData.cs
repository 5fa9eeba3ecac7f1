
/// <summary>
/// Adds custom bots to the AI spawner. In the first spawn level, it gives matching existing entries
/// custom machine models and then appends two new entries built from the same models. Both models
/// are static fields built from embedded Base64 data when the class is first used, so every bot
/// that uses one shares that single MachineModel instance. InjectNewAiBots changes the spawner in
/// place and has no guard, so calling it again raises the active count again and appends another
/// pair of bots.
/// </summary>
internal static class NewAIBotData {
    /// <summary>
    /// Built once, when the type initializes. Convert.FromBase64String throws on malformed text, so
    /// bad data here fails the first use of NewAIBotData.
    /// </summary>
    internal static MachineModel GARY_MODEL = new MachineModel(System.Convert.FromBase64String("AAEAAKlSO/kXARcTNjggoBkBEQfsr59iGwMTBuCg14gUAxgMD7qYgBUBFxM2OCCgGAURB59ZqeAVARgM2U+w6RoDFw7goNeIFgIcFzY4IKAVAhAI7K+fYhYDEgzgoNeIGQISAOyvn2IWBBMANjggoBYBFg02OCCgGQEcCeyvn2IYARgGNjggoBgBHAnsr59iFQMTDGc9CIUYAxYS7K+fYhkBFwbsr59iGwIWAuCg14gaAhoM/FQ0uhsEGQDgoNeIHAMYBuyvn2IWAhYMNjggoBsCEQ3goNeIFwIbDOyvn2IaAxIGNjggoBoBHAk2OCCgGwEWDeyvn2IXARQM7K+fYhkBGAY2OCCgFQIRDeyvn2IZARYG7K+fYhgEEgDgoNeIFQMXFuCg14gZAxQXNjggoBUEEgjgoNeIFgIXBq2NcfwYBBUSNjggoBoCEAjgoNeIGgIcADY4IKAbAhUH4KDXiBcDFAw2OCCgGgEQEzY4IKAWBBUF4KDXiBgCGgxIbdriHAQTBuCg14gYAhYA4KDXiBUDGRfsr59iGQESFmOKmGgbAxsANjggoBUCFRM2OCCgFQMRCOyvn2IZARQWY4qYaBcDERY2OCCgFgMRCOyvn2IVAxYA4KDXiBsCGhbsr59iFQQUDNlPsOkbAxoA7K+fYhoDEwY0TdSqFgESDGOKmGgZAxsS4KDXiBcCGAA2OCCgFwEREw+6mIAbARcLD7qYgBsBHA1IbdriFAQTDOyvn2IWARoM7K+fYhYBGQxjiphoGQMRCOCg14gZAhoM4KDXiBgCHADsr59iGgEZFuCg14gaAxoAhmRaxhkEEwDgoNeIFwMTDDY4IKAVARYNNjggoBoEEgRnPQiFFwIcEjY4IKAbBBUS7K+fYhUDFAytjXH8FwQVEg+6mIAVARwCZz0IhRkCERXZT7DpHAMZBeCg14gXAhMMhmRaxhkEFADsr59iGwQTADyC7r0YAxMA4KDXiBgDFQA2OCCgGgMRCOyvn2IYARsGZz0IhRcDGgA2OCCgFQEQE+Cg14gaAhkMNjggoBYDFgXsr59iGgEYFjY4IKAYAREHNjggoBgFEhLgoNeIGwIXBuyvn2IXARYM4KDXiBgCEwDZT7DpGwIbAOCg14gXAhIM4KDXiBYDGwDgoNeIFwIUDOyvn2IXARoWNjggoBoCFQfsr59iGAESFuyvn2IaBBQANE3UqhoBEgY2OCCgFQQVBTRN1KoWARQMZz0IhRcDFhLsr59iFgEYDOCg14gZAxIANE3UqhoBFAbsr59iFgMTDGc9CIUZAxkO4KDXiBkCGQzsr59iFgMUDDY4IKAXBBIE4KDXiBkCFwCpUjv5GgEXEDY4IKAZBBIE4KDXiBkCFABjiphoFAMaFzY4IKAbAhAI4KDXiBcCFxbgoNeIFwMSAOyvn2IaBBMAZz0IhRkCHBKGZFrGFwQTADY4IKAbAxEI7K+fYhsDEgbgoNeIGAISADY4IKAaBBUS4KDXiBYDGQDsr59iGAETFjY4IKAWAhAIn1mp4BUBGgzgoNeIFwIVDOyvn2IVAxUM7K+fYhoBGwb8VDS6GAIRDuCg14gaAhgWNjggoBYCEQ3goNeIFQIXFmc9CIUXAhEW4KDXiBgCFADsr59iGAEUFjY4IKAbBBIE4KDXiBYDGgw2OCCgFgQSBOyvn2IVBBMM7K+fYhsDFQY2OCCgFgEQE+yvn2IbAxYGhmRaxhcEFADsr59iFwEYFuyvn2IVAxIM7K+fYhcBExbZT7DpFQMaEuCg14gZAxMA7K+fYhgBFxbgoNeIGAIbDOyvn2IaAxUGNjggoBsBEBPgoNeIGAIYDOCg14gWAhsANjggoBoCEQ3goNeIFwIWDOCg14gaAhsA7K+fYhcBFQzgoNeIFgMYADY4IKAaAxYF4KDXiBcDFQDgoNeIGAIZDOCg14gZAhMANjggoBsBGQPgoNeIGAMSAOyvn2IXARIMY4qYaBwDGgbgoNeIGgMYAOCg14gZAhUA7K+fYhoDFAbgoNeIGAIVAOCg14gbAxgAqVI7+RYBFxHZT7DpFAMXCGOKmGgbAhwF7K+fYhoBGhbgoNeIGwMZAOyvn2IZARUG7K+fYhkBExbgoNeIFwIZADY4IKAWAhUT7K+fYhgBFhbgoNeIGQIbDGOKmGgXAxsA7K+fYhUCFgzsr59iGwMUBjY4IKAVARsC2U+w6RwDFxY2OCCgFgEcDdlPsOkUAxkX4KDXiBYCGAzsr59iGAEVFvxUNLoVBBkAn1mp4BsBGAbsr59iGwQUAGc9CIUXAxkArY1x/BkEFRJnPQiFGQMWEuCg14gXAhoM2U+w6RYDFwTgoNeIFQIaDOCg14gaAxkW7K+fYhYEFABjiphoFQIcAZ9ZqeAbARoGY4qYaBUDGwE2OCCgGgEWDeCg14gaAxsA4KDXiBkCFgDsr59iFgMVF+Cg14gZAxUX7K+fYhoCFgJnPQiFGgMcEmc9CIUZAxoOY4qYaBkDFw7goNeIFgIZDGOKmGgXAxcE4KDXiBUCGQzgoNeIGAIXAGc9CIUXAxgA4KDXiBsCGRbgoNeIGQIYDOCg14gaAhcW7K+fYhYBGxfgoNeIFQIYFuCg14gbAhgG7K+fYhcBGwbgoNeIGwMXFuyvn2IXARkWZz0IhRkDGA7goNeIFQMYANlPsOkVAhsBNjggoBsBGwM2OCCgFwEcCWc9CIUWAxwF7K+fYhkBGwZ6+9SlGAIdFOCg14gWAhoX"));
    /// <summary>
    /// Assigned both to the matching existing EdNedFed entries and to the appended bot below.
    /// </summary>
    internal static MachineModel FLITTER_MODEL = new MachineModel(System.Convert.FromBase64String("jAAAAFNmlWgYBhgQyRc84hcHGwbskb66HAcVA3BWREEZCRkAyRc84hQIFQDJFzziGQcZF1xbCMQVBxcC2U+w6RYHGQoAKwJjGQcaAwArAmMbBxYN4KDXiBYIFgDC6F5uHAgYBskXPOIZCBgA2U+w6RoIFwDJFzziGwcVFq2NcfwZCRcAXFsIxBUIFxLJFzziGAgVFgArAmMVCBYSyRc84hcIGBbJFzziGAcVFmc9CIUaBxsDZz0IhRgIHRIAKwJjFwgaAQArAmMVCBUErY1x/BgKGBJwVkRBFwkVDskXPOIVBxUW2U+w6RcHHArJFzziFwcYFlxbCMQbCBkArY1x/BkJGADZT7DpFgcXAskXPOIXBxkXwuhebhUIGwytjXH8GAkVBMkXPOIZCBYAZz0IhRYHGxHJFzziFwcWFuCg14gWCBgAwuhebhQIGAzJFzziGAgZAMkXPOIYBxgW2U+w6RkHHBTJFzziGQgVFuCg14gaBxgAXFsIxBsIFwDJFzziFwgVFq2NcfwXCRYOrY1x/BgJGQXZT7DpGggZAOCg14gaBxYAwuhebhMIFQzskb66FQcYEeCg14gWBxUAofA41xwJFQDskb66GwcYA8kXPOIXCBcAY4qYaBcHHQLJFzziGQcYFnr71KUYCBQVyRc84hcHFxY8gu69GAkWAMkXPOIYBxYWZz0IhRgIHAdcWwjEHAgWAMkXPOIXBxUWcFZEQRkJFQTZT7DpGgcXA8kXPOIYBxkGACsCYxsIFQ7JFzziHAgVAOCg14gaCBYA4KDXiBgIFwDZT7DpFggVDmOKmGgaCBoArY1x/BkJFgBcWwjEGgcaDeCg14gWBxgAXFsIxBQHFgLZT7DpGggVBOCg14gWBxYAACsCYxsIFgDJFzziFwgZAOCg14gaBxUAyRc84hgHFxbgoNeIGggbAMkXPOIYBxsGrY1x/BcJFw5cWwjEGwcXDckXPOIVCBgWXFsIxBUIGRIAKwJjFwcaClxbCMQVBxkCXFsIxBwHFg3JFzziGAgaAAArAmMVBxYC7JG+uhQHFRHC6F5uHQgVBskXPOIXCBYAZz0IhRgHHQljiphoFggcEqHwONcUCRUAyRc84hkIFwBjiphoGggcAMkXPOIbCBgGyRc84hkHFhZjiphoGQcdDdlPsOkWCBcSyRc84hgIFgb8VDS6GAkbAFxbCMQbBxkNY4qYaBYHHALJFzziGQcVFuCg14gYCBgXXFsIxBQIFhJwVkRBFwkZEskXPOIYBxoGwuhebhsIGwbJFzziGQcXBtlPsOkaBxkDyRc84hgIGxatjXH8FwkYDgArAmMZCBoGY4qYaBoHHAPJFzziGQgZAIZkWsYYCRgAY4qYaBcIHRJcWwjEFgcaAuCg14gaCBgAyRc84hcIGxbZT7DpFggZEtlPsOkXCBwSY4qYaBYIGhLJFzziGQcbBmOKmGgZCB0A4KDXiBYIGwBnPQiFGAccB8kXPOIZCBsW2U+w6RkIHAA="));

    internal static void InjectNewAiBots(Simulation.AISpawner spawner) {
        // Raised by two, the number of bots this method appends. The increase happens even if the
        // loop below finds no matching names.
        spawner.NumberAIMachinesActive += 2;

        // Only the first leveled spawn entry is changed. Indexing it throws if AISpawnLeveled has
        // no entries.
        var advancedBots = spawner.AISpawnLeveled[0];

        // The loop runs before the AddNewBot calls, so the two appended bots are not visited here.
        foreach (var bot in advancedBots.SpawnableAI) {
            // Every entry named Drognin gets the GARY model whatever its class. An EdNedFed entry
            // switches only when its class is ScoutHover; other EdNedFed entries are left
            // unchanged.
            if (bot.botName == "Drognin") {
                bot.isCustom = true;
                bot.customModel = GARY_MODEL;
            } else if (bot.botName == "EdNedFed" && bot.robotClass == RobotClass.ScoutHover) {
                bot.isCustom = true;
                bot.customModel = FLITTER_MODEL;
            }
        }

        // AddNewBot fills only the custom flag, model, armour tier and shooting info. Class,
        // weapon category, name and safe speed are set here by the caller.
        var b = AddNewBot(advancedBots, GARY_MODEL);

        b.robotClass = RobotClass.ScoutCruiser;
        b.weaponCategory = WeaponCategory.NotAWeapon;
        b.botName = "GARY";
        b.MaxSafeSpeed = 33f; // m/s

        b = AddNewBot(advancedBots, FLITTER_MODEL);
        // Same pattern as the first bot, with the hover class and a slightly lower safe speed.
        b.robotClass = RobotClass.ScoutHover;
        b.weaponCategory = WeaponCategory.NotAWeapon;
        b.botName = "The Flitter";
        b.MaxSafeSpeed = 30f; // m/s
    }

    /// <summary>
    /// Creates a bot marked custom with the given model, Advanced armour and a new shooting info,
    /// appends it to the given level's spawn list and returns it for the caller to finish.
    /// </summary>
    private static Simulation.AIBot AddNewBot(Simulation.AISpawnLevel spawnLevel, MachineModel model) {
        var bot = new Simulation.AIBot();
        bot.isCustom = true;
        bot.customModel = model;
        // armourTier is stored as an int, so the enum value is cast.
        bot.armourTier = (int)Simulation.AIArmour.Advanced;
        bot.ShootingInfo = new Simulation.AIShootingInfo();

        spawnLevel.SpawnableAI.Add(bot);

        return bot;
    }
}
