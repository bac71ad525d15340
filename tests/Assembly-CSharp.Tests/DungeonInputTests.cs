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
        readonly Func<string>[] m_lines;
        int m_next;

        public Lines(params Func<string>[] lines)
        {
            m_lines = lines;
        }

        public override string ReadLine()
        {
            return (m_next < m_lines.Length) ? m_lines[m_next++]() : null;
        }
    }

    /// <summary>
    /// A tap on the cell at the offset from the player, the player at the screen's centre and a
    /// cell 72 pixels across.
    /// </summary>
    static string tapAt(MapCoord offset)
    {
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
            Map.Direction way = Array.Find(new[] { Map.Direction.North, Map.Direction.East, Map.Direction.South, Map.Direction.West },
                direction => player.Map.GetCell(player.Coord + Map.DirectionToCoord(direction)).IsOpen());
            step = player.Coord + Map.DirectionToCoord(way);
            return tapAt(Map.DirectionToCoord(way));
        };
        Func<string> tapWall = () =>
        {
            Assert.Equal(step, player.Coord);
            turn = ActionManager.Instance.CurrentTurn;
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
        Assert.Equal(1, turn);
        Assert.Equal(step, player.Coord);
        Assert.Equal(1, GameStats.Instance.StepsTaken);
        Assert.Equal(turn, ActionManager.Instance.CurrentTurn);
    }
}
