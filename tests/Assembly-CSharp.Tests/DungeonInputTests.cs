/*
 * Drives the dungeon through player input and checks what taps do there. Some tests run the whole
 * program on a script of input lines, each built only when it is read so it can aim at the map as
 * it stands then. Others boot a gauntlet directly and tap the shortcut bar and map cells. The
 * screen mapping assumed throughout puts the player at pixel (640, 360) with cells 72 pixels
 * across.
 */
using System;
using System.IO;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class DungeonInputTests
{
    /// <summary>
    /// Input lines made as the program asks for them, each from the game as it stands then.
    /// </summary>
    class Lines : TextReader
    {
        /// <summary>
        /// These are builders, not strings. Each one is called only when its line is read, after
        /// every earlier line has taken effect.
        /// </summary>
        readonly Func<string>[] m_lines;
        int m_next;

        public Lines(params Func<string>[] lines)
        {
            m_lines = lines;
        }

        public override string ReadLine()
        {
            // Returning null once the builders run out ends the input the way a TextReader signals
            // end of stream.
            return (m_next < m_lines.Length) ? m_lines[m_next++]() : null;
        }
    }

    /// <summary>
    /// A tap on the cell at the offset from the player, the player at the screen's centre and a
    /// cell 72 pixels across.
    /// </summary>
    static string tapAt(MapCoord offset)
    {
        // Example: an offset of (1, -1) gives "tap 712 432". Y is subtracted, so a positive map Y
        // gives a smaller screen y.
        return "tap " + (640 + 72 * offset.X) + " " + (360 - 72 * offset.Y);
    }

    [Fact]
    public void ATapBesideThePlayerStepsThereAndTheCameraFollowsWhileATapOnAWallDoesNothing()
    {
        Boot.Scene();
        Player player = null;
        MapCoord step = MapCoord.Invalid;
        int turn = 0;
        Func<string> wait = () => "wait 20";
        Func<string> tapBeside = () =>
        {
            player = Player.GetPlayer(Player.Index.One);
            // The first open neighbour is taken in the order north, east, south, west, and its
            // coordinate is kept in step for the later checks.
            Map.Direction way = Array.Find(new[] { Map.Direction.North, Map.Direction.East, Map.Direction.South, Map.Direction.West },
                direction => player.Map.GetCell(player.Coord + Map.DirectionToCoord(direction)).IsOpen());
            step = player.Coord + Map.DirectionToCoord(way);
            return tapAt(Map.DirectionToCoord(way));
        };
        Func<string> tapWall = () =>
        {
            // This runs when the fourth line is read, so the earlier wait must already have let
            // the step finish.
            Assert.Equal(step, player.Coord);
            turn = ActionManager.Instance.CurrentTurn;
            // The 7 by 7 block around the player is scanned row by row, and the first cell that
            // exists and is not floor is tapped. If there is none, an empty line is sent.
            for (int dy = -3; dy <= 3; dy++)
                for (int dx = -3; dx <= 3; dx++)
                {
                    Cell cell = player.Map.GetCell(player.Coord.X + dx, player.Coord.Y + dy);
                    if (cell != null && !cell.IsFloor)
                        return tapAt(new MapCoord(dx, dy));
                }
            return "";
        };

        Assert.Equal(0, Program.Run(new[] { "gauntlet" }, new Lines(wait, tapBeside, wait, tapWall, wait)));
        // The turn was read after the step and is still 1 at the end, so the tap on the wall took
        // no turn and no step.
        Assert.Equal(1, turn);
        Assert.Equal(step, player.Coord);
        Assert.Equal(1, GameStats.Instance.StepsTaken);
        Assert.Equal(turn, ActionManager.Instance.CurrentTurn);
    }

    [Fact]
    public void ASpellSelectedInTheShortcutBarIsCastAtAMonsterOutOfReachAndItsSlotsMarkClearsAsItExecutes()
    {
        Player player = Boot.Gauntlet(out Transform prefabs, out Team monsters);
        Spell spark = player.AcquireSpell(TownData.TreeSpells[0], Actor.AcquireSpellOption.None);
        spark.ChangeInventoryLocation(new InventoryLocation(player.GetInventoryById(Inventory.Id.Shortcut), 0));
        spark.Equip(true, Equipment.EquipOption.None);
        MapCoord offset = MapCoord.Invalid;
        // The outer loop stops once an offset is found, and the inner break ends the row. The
        // result is the first open cell in sight at Length 3.
        for (int dy = -3; dy <= 3 && offset == MapCoord.Invalid; dy++)
            for (int dx = -3; dx <= 3; dx++)
            {
                MapCoord coord = player.Coord + new MapCoord(dx, dy);
                Cell cell = player.Map.GetCell(coord);
                if (new MapCoord(dx, dy).Length == 3 && cell != null && cell.IsOpen() && player.ClearLineOfSightTo(coord))
                {
                    offset = new MapCoord(dx, dy);
                    break;
                }
            }
        Actor prefab = Boot.Prefab<Actor>("Monster", prefabs);
        // The monster is built on the player's class and the monsters' team, and a Combat
        // component is added so it can take damage.
        prefab.ActorClassPrefab = player.ActorClassPrefab;
        prefab.TeamPrefab = monsters;
        prefab.gameObject.AddComponent<Combat>();
        Actor monster = player.Map.CreateActorAtCoord(new ActorSpec(prefab), player.Coord + offset);
        monster.Properties.SetFloat(Property.Health, 100f);
        InventorySlot slot = ShortcutUI.Instance.GridShortcut.GetInventorySlot(0);

        // Tapping the slot's screen position, projected through the UI camera, selects the spell
        // and marks its slot.
        Boot.Tap(CameraManager.Instance.UICamera.WorldToScreenPoint(slot.transform.position));
        Assert.True(slot.UsingImage.activeSelf);
        // This tap uses the same screen mapping as tapAt in the script-driven test, aimed at the
        // monster's cell.
        Boot.Tap(new Vector2(640 + 72 * offset.X, 360 - 72 * offset.Y));
        Boot.Frames(60);
        Assert.True(monster.Properties.GetFloat(Property.Health) < 100f);
        Assert.Equal(1, ActionManager.Instance.CurrentTurn);
        Assert.False(slot.UsingImage.activeSelf);
    }

    [Fact]
    public void ATapOnAnUnequippedSpellsSlotEquipsAndSelectsItUnlessThePlayerIsSilenced()
    {
        Player player = Boot.Gauntlet(out Transform prefabs);
        Inventory shortcuts = player.GetInventoryById(Inventory.Id.Shortcut);
        Spell spark = player.AcquireSpell(TownData.TreeSpells[0], Actor.AcquireSpellOption.None);
        // Frost is acquired with IgnoreSpellpoints, while spark is not.
        Spell frost = player.AcquireSpell(TownData.TreeSpells[1], Actor.AcquireSpellOption.IgnoreSpellpoints);
        spark.ChangeInventoryLocation(new InventoryLocation(shortcuts, 0));
        frost.ChangeInventoryLocation(new InventoryLocation(shortcuts, 1));
        frost.Equip(true, Equipment.EquipOption.None);
        ShortcutSlot sparkSlot = (ShortcutSlot)ShortcutUI.Instance.GridShortcut.GetInventorySlot(0);
        ShortcutSlot frostSlot = (ShortcutSlot)ShortcutUI.Instance.GridShortcut.GetInventorySlot(1);

        // Each tap equips the tapped spell and unequips the other, so only one is ever selected.
        sparkSlot.OnTap();
        Assert.True(spark.IsEquipped && !frost.IsEquipped);
        Assert.Same(spark, ShortcutSlot.GetSelectedSpell(player));
        frostSlot.OnTap();
        Assert.True(frost.IsEquipped && !spark.IsEquipped);
        Assert.Same(frost, ShortcutSlot.GetSelectedSpell(player));

        // Silenced, the spells are put away and a tap puts none back on.
        player.AddModifier(Boot.Prefab<SilenceModifierPrototype>("Silence", prefabs), null, 3);
        sparkSlot.OnTap();
        Assert.False(spark.IsEquipped || frost.IsEquipped);
        Assert.Null(ShortcutSlot.GetSelectedSpell(player));
    }
}
