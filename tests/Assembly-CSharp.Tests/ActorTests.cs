/*
 * Tests actors, inventories, equipment and player saves in a small game that boot builds. boot
 * makes the prefabs inside Boot.Scene, listing them in a TestPrefabList so the component store
 * finds them, then gives the player and the armour their starting properties, builds a one-level
 * chain and fills a new map with DebugDungeonGenerator. Every test boots anew, which replaces the
 * static prefab root and list the prefab helper reads. The save test compares players through
 * describe, a text summary of gold, rank and carried items, before and after each archive round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

/// <summary>
/// Holds the test's prefabs in the scene, so the component store finds them as it finds the
/// game's systems' prefabs.
/// </summary>
public class TestPrefabList : MonoBehaviour
{
    /// <summary>
    /// The helpers hand this list to Boot.Prefab with each prefab they make.
    /// </summary>
    public List<Component> Prefabs = new List<Component>();
}

public class ActorTests
{
    /// <summary>
    /// Set in boot's scene callback and read by prefab; they belong to the latest boot.
    /// </summary>
    static Transform s_prefabs;
    static TestPrefabList s_list;

    static T prefab<T>(string name) where T : Component
    {
        return Boot.Prefab<T>(name, s_prefabs, s_list);
    }

    static InventoryPrototype inventory(Inventory.Id id, int capacity, bool onPerson, bool isEquipment = false)
    {
        // The prefab name carries the id, so each inventory kind gets a prefab of its own.
        InventoryPrototype prototype = prefab<InventoryPrototype>("Inventory" + id);
        prototype.Id = id;
        prototype.Capacity = capacity;
        prototype.OnPerson = onPerson;
        prototype.IsEquipment = isEquipment;
        return prototype;
    }

    /// <summary>
    /// Builds a property prototype on holder whose minimum int and float values are both set from
    /// each number; the int is truncated, so 2.7 would give 2 and 2.7f.
    /// </summary>
    static PropertyCollectionPrototype initial(GameObject holder, params (Property, float)[] values)
    {
        PropertyCollectionPrototype prototype = holder.AddComponent<PropertyCollectionPrototype>();
        prototype.InitialValues = new List<PropertyInitialValue>();
        foreach ((Property property, float value) in values)
        {
            PropertyInitialValue initialValue = new PropertyInitialValue();
            initialValue.Definition = PropertyDefinitionManager.Instance.GetDefinition(property);
            // Both minimums are set, so the property starts at the number whether it is read as an
            // int or a float.
            initialValue.IntValueMin = (int)value;
            initialValue.FloatValueMin = value;
            prototype.InitialValues.Add(initialValue);
        }
        return prototype;
    }

    class Prefabs
    {
        public Player Player;
        public Actor Enemy;
        public Item Potion;
        public Equipment Armor;
    }

    /// <summary>
    /// A booted game with a player, an enemy, a potion and armour as prefabs, and a debug map.
    /// </summary>
    static Map boot(out Prefabs prefabs)
    {
        // A lambda cannot assign an out parameter, so the scene callback fills this holder and
        // prefabs is set from it afterwards.
        var made = new Prefabs();
        Boot.Scene(() =>
        {
            s_list = new GameObject("TestPrefabList").AddComponent<TestPrefabList>();
            s_prefabs = Boot.NewPrefabs();
            made.Player = prefab<Player>("Player");
            // General holds 4 on the person, Body holds 1 and is equipment, Trash holds 2 and is
            // off the person; the count checks depend on Trash being off the person.
            made.Player.InventoryPrototypes = new List<InventoryPrototype>
            {
                inventory(Inventory.Id.General1, 4, true), inventory(Inventory.Id.Body, 1, true, true), inventory(Inventory.Id.Trash, 2, false),
            };
            made.Enemy = prefab<Actor>("Enemy");
            made.Potion = prefab<Item>("Potion");
            // A stack of potions holds at most 5.
            made.Potion.InventoryLimit = 5;
            made.Armor = prefab<Equipment>("Armor");
        });
        // Gold 50 is what the inventory test reads back from a fresh player.
        made.Player.InitialProperties = initial(made.Player.gameObject, (Property.RankBase, 3), (Property.Gold, 50));
        made.Armor.InitialProperties = initial(made.Armor.gameObject, (Property.AttributeStaminaBonus, 4));
        made.Armor.ActorClassPrefab = ActorManager.Instance.ArmorActorClassPrefab;
        prefabs = made;

        LevelPrototype prototype = prefab<LevelPrototype>("Prototype");
        LevelChain chainPrefab = prefab<LevelChain>("Chain");
        LevelSpec spec = new GameObject("Spec").AddComponent<LevelSpec>();
        spec.transform.SetParent(chainPrefab.transform, false);
        spec.LevelPrototype = prototype;
        chainPrefab.LevelSpecs.Add(spec);
        // A chain of one level built from the spec; its root level and first spec set up the map
        // below.
        LevelChain chain = Game.Instance.LevelChains.CreateLevelChain(chainPrefab, 1, LevelChain.Source.System, null, Quest.IID.Invalid, null, default(ActorLocation));
        Map map = new GameObject("Map").AddComponent<Map>();
        // The same seed for the map and the generator keeps the layout identical on every run,
        // which the fixed coordinates in the tests rely on.
        map.Initialize(chain.RootLevel, chain.LevelSpecs[0], new System.Random(1));
        Assert.True(new GameObject("Debug").AddComponent<DebugDungeonGenerator>().Generate(map, new System.Random(1), null));
        return map;
    }

    [Fact]
    public void ActorsAreMadeOnCellsFoundByIdMovedAndDestroyed()
    {
        Prefabs prefabs;
        Map map = boot(out prefabs);
        ActorManager actors = ActorManager.Instance;
        Actor enemy = map.CreateActorAtCoord(new ActorSpec(prefabs.Enemy), new MapCoord(2, 2));
        Actor other = map.CreateActorAtCoord(new ActorSpec(prefabs.Enemy), new MapCoord(5, 5));
        Assert.NotEqual(Actor.IID.Invalid, enemy.Id);
        Assert.NotEqual(enemy.Id, other.Id);
        Assert.Same(enemy, actors.GetActor(enemy.Id));
        Assert.Same(prefabs.Enemy, enemy.ParentPrefab);
        Cell start = map.GetCell(2, 2);
        Assert.Same(start, enemy.Cell);
        // An actor standing on a cell makes that cell not open.
        Assert.False(start.IsOpen());

        Assert.True(enemy.ChangeLocation(new MapCoord(3, 4), Actor.ChangeLocationFlag.None));
        // Moving frees the old cell and places the actor at the new cell's world position.
        Assert.True(start.IsOpen());
        Assert.Equal(new MapCoord(3, 4), enemy.Coord);
        Assert.Equal(map.GetCell(3, 4).transform.position, enemy.Trans.position);
        // A move off the map is refused.
        Assert.False(enemy.ChangeLocation(new MapCoord(-1, -1), Actor.ChangeLocationFlag.None));

        Actor.IID id = enemy.Id;
        Cell cell = enemy.Cell;
        // Destroy unregisters the id and frees the cell at once, but Unity removes the object only
        // after the frame, so the reference still compares non-null until a frame passes.
        enemy.Destroy();
        Assert.Null(actors.GetActor(id));
        Assert.True(cell.IsOpen());
        Assert.True(enemy != null);
        Boot.Frames(1);
        Assert.True(enemy == null);
    }

    [Fact]
    public void InventoriesStackCountMoveAndEquip()
    {
        Prefabs prefabs;
        Map map = boot(out prefabs);
        Player player = map.CreateActorAtCoord(new ActorSpec(prefabs.Player), new MapCoord(4, 4)) as Player;
        Assert.Equal(50, player.Properties.GetInt(Property.Gold));
        Inventory general = player.GetInventoryById(Inventory.Id.General1);
        Inventory trash = player.GetInventoryById(Inventory.Id.Trash);

        Item first = map.CreateActor(new ActorSpec(prefabs.Potion)) as Item;
        Item second = map.CreateActor(new ActorSpec(prefabs.Potion)) as Item;
        Item third = map.CreateActor(new ActorSpec(prefabs.Potion)) as Item;
        first.Properties.SetInt(Property.Quantity, 2);
        second.Properties.SetInt(Property.Quantity, 3);
        third.Properties.SetInt(Property.Quantity, 2);
        // The first potion starts a stack; the second merges into it, 2 + 3 = 5, which fills
        // InventoryLimit, so Add returns first.
        Assert.Same(first, general.Add(first, -1, true));
        Assert.Same(first, general.Add(second, -1, true));
        Assert.Equal(5, first.Properties.GetInt(Property.Quantity));
        // The third cannot join the full stack and starts its own in slot 1.
        Assert.Same(third, general.Add(third, -1, true));
        Assert.Equal(1, third.InventoryLocation.Slot);
        Assert.Same(player, first.GetOwnerPlayer());

        // With the third stack (2) moved to Trash, the on-person count is 5 and the count over all
        // inventories is 5 + 2 = 7.
        Assert.True(third.ChangeInventoryLocation(new InventoryLocation(trash, -1)));
        Assert.Equal(5, player.Inventories.GetCountOfType(prefabs.Potion, Inventory.Filter.OnPerson));
        Assert.Equal(7, player.Inventories.GetCountOfType(prefabs.Potion, Inventory.Filter.None));
        Assert.True(first.ChangeInventoryLocation(new InventoryLocation(general, 3)));
        Item blocker = map.CreateActor(new ActorSpec(prefabs.Potion)) as Item;
        // Slot 3 is taken by the first stack, so adding another potion there with false returns
        // null.
        Assert.Null(general.Add(blocker, 3, false));

        Equipment armor = map.CreateActor(new ActorSpec(prefabs.Armor)) as Equipment;
        // Equipping fails while the armour is outside an equipment inventory.
        Assert.False(armor.Equip(true, Equipment.EquipOption.None));
        Assert.True(armor.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.Body), 0)));
        Assert.True(armor.Equip(true, Equipment.EquipOption.None));
        // Equipped in Body, the armour's stamina bonus of 4 shows on the player.
        Assert.Equal(4, player.Properties.GetInt(Property.AttributeStaminaBonus));
        // Moving the armour back to General unequips it and removes its bonus.
        Assert.True(armor.ChangeInventoryLocation(new InventoryLocation(general, -1)));
        Assert.False(armor.IsEquipped);
        Assert.Equal(0, player.Properties.GetInt(Property.AttributeStaminaBonus));
    }

    /// <summary>
    /// Renders gold, rank and each carried actor as inventory id, slot, quantity and an e when
    /// equipped, so two players can be compared as strings; a match also needs the same enumeration
    /// order.
    /// </summary>
    static string describe(Player player)
    {
        var text = new System.Text.StringBuilder();
        text.AppendFormat("gold={0} rank={1} ", player.Properties.GetInt(Property.Gold), player.GetRank());
        foreach (Actor actor in player.Inventories.EnumerateActors(InventoryCollection.EnumerateOption.None))
        {
            Equipment equipment = actor as Equipment;
            text.AppendFormat("{0}[{1}]x{2}{3} ", actor.InventoryLocation.Inventory.Prototype.Id, actor.InventoryLocation.Slot, actor.Properties.GetInt(Property.Quantity), (equipment != null && equipment.IsEquipped) ? "e" : "");
        }
        return text.ToString();
    }

    [Fact]
    public void APlayerSavesAndLoadsWithItsItemsUnderStoredOrFreshIds()
    {
        Prefabs prefabs;
        Map map = boot(out prefabs);
        Player player = map.CreateActorAtCoord(new ActorSpec(prefabs.Player), new MapCoord(4, 4)) as Player;
        player.GetInventoryById(Inventory.Id.General1).Add(map.CreateActor(new ActorSpec(prefabs.Potion)), -1, true);
        Equipment armor = map.CreateActor(new ActorSpec(prefabs.Armor)) as Equipment;
        armor.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.Body), 0));
        armor.Equip(true, Equipment.EquipOption.None);
        player.Properties.SetInt(Property.Gold, 77);
        string before = describe(player);
        // The ids of every carried item and of the player itself, to compare against what the
        // loads assign.
        List<Actor.IID> ids = player.Inventories.EnumerateActors(InventoryCollection.EnumerateOption.None).Select(a => a.Id).Concat(new[] { player.Id }).ToList();

        var stream = new MemoryStream();
        Player writing = player;
        // The transfer takes the player by ref in both modes; when writing it reads the given
        // player.
        Assert.True(Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Write, stream, ArchiveComponentStore.Instance), ref writing));
        byte[] saved = stream.ToArray();

        Player copy = null;
        // With AssignNewActorIds the load succeeds while the original still exists, and none of
        // the copy's ids overlap the stored ones or each other.
        Assert.True(Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Read, new MemoryStream(saved), ArchiveComponentStore.Instance, null, Archive.Flag.AssignNewActorIds), ref copy));
        Assert.Equal(before, describe(copy));
        List<Actor.IID> copyIds = copy.Inventories.EnumerateActors(InventoryCollection.EnumerateOption.None).Select(a => a.Id).Concat(new[] { copy.Id }).ToList();
        Assert.Empty(copyIds.Intersect(ids));
        Assert.Equal(copyIds.Count, copyIds.Distinct().Count());
        copy.Destroy();

        Player refused = null;
        // Without that flag, reading the same bytes while the original still exists is refused.
        Assert.False(Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Read, new MemoryStream(saved), ArchiveComponentStore.Instance), ref refused));

        // Once the original is destroyed and a frame has passed, the plain load succeeds and
        // restores the stored ids.
        player.Destroy();
        Boot.Frames(1);
        Player loaded = null;
        Assert.True(Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Read, new MemoryStream(saved), ArchiveComponentStore.Instance), ref loaded));
        Assert.Equal(before, describe(loaded));
        Assert.Equal(ids.OrderBy(i => i), loaded.Inventories.EnumerateActors(InventoryCollection.EnumerateOption.None).Select(a => a.Id).Concat(new[] { loaded.Id }).OrderBy(i => i));

        Player truncated = null;
        // Reading only half the bytes throws.
        Assert.ThrowsAny<Exception>(() => Player.TransferPlayerToFromArchive(new GameArchive(null, Game.Instance, Archive.Mode.Read, new MemoryStream(saved, 0, saved.Length / 2), ArchiveComponentStore.Instance, null, Archive.Flag.AssignNewActorIds), ref truncated));
        // After a frame the loaded player is the only Player left, so the failed read leaves no
        // Player behind.
        Boot.Frames(1);
        Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(Player)));
    }
}
