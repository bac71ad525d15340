/*
 * Spawns beside the player an actor immune to the first damage type and hits it twice with that
 * type. It then checks that each hit leaves an Immune floaty text, that the two texts sit at
 * different heights, and that after 150 frames none is left active.
 */
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class FloatyTests
{
    [Fact]
    public void ShrugOffWordsStackOverTheActorFloatAwayAndGoBackToThePool()
    {
        Boot.Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        Player player = Player.GetPlayer(Player.Index.One);
        DamageType melee = CombatManager.Instance.AllDamageTypePrefabs[0];
        GameObject prefabs = new GameObject("Prefabs");
        // The holder is inactive, so the template actor under it never runs as a live actor.
        prefabs.SetActive(false);
        Actor prefab = new GameObject("Ghost").AddComponent<Actor>();
        prefab.transform.SetParent(prefabs.transform, false);
        prefab.gameObject.AddComponent<Combat>().DamageImmunities.Add(melee);
        Cell cell = player.Map.FindCellAround(player.Coord, 1, Map.FindCellFlag.IsOpen | Map.FindCellFlag.IgnoreCenter, Map.FindCellBias.Closest);
        Actor ghost = player.Map.CreateActorAtCoord(new ActorSpec(prefab), cell.Coord);

        for (int i = 0; i < 2; i++)
        {
            // Each hit gets its own payload, freed once DoCombat has used it; two hits give two
            // texts to compare.
            DamagePayload payload = CombatManager.Instance.NewPayload(player, null);
            payload.AddDamage(melee, 10f);
            ghost.Combat.DoCombat(player, null, payload, Combat.CombatFlag.None);
            payload.Free();
        }
        FloatyText[] texts = (FloatyText[])Object.FindObjectsOfType(typeof(FloatyText));
        Assert.Equal(2, texts.Length);
        Assert.All(texts, text => Assert.Contains("Immune", text.SpriteText.Text));
        // The older text was pushed up off the newer one.
        Assert.NotEqual(texts[0].transform.position.y, texts[1].transform.position.y);

        Boot.Frames(150);
        Assert.Empty((FloatyText[])Object.FindObjectsOfType(typeof(FloatyText)));
    }
}
