/*
 * Defines the abstract source of wall pieces for map cells and the per-cell set of wall variants
 * for each background state.
 */
using AssemblyCSharp;
using System;
using UnityEngine;

public abstract class WallSet : ArchivePrefabComponent
{
    public enum Kind
    {
        Standard,
        Short,
    }
    public Kind WallKind;

    public abstract WallCollection GetKeyWallCollection();
    public abstract WallCollection GetWallCollection(Cell cell, System.Random rand);
    public bool BlockLineOfSight = true;

    public int UpScreenObscuringCellCount = 2;
}

namespace AssemblyCSharp
{
    [Serializable]
    public class WallCollection
    {
        public Wall Wall;
        public Wall WallCut;
        public Wall WallFront;

        public Wall GetWall(Background.State state)
        {
            switch (state)
            {
                case Background.State.Normal: return Wall;
                case Background.State.Cutaway: return WallCut;
                case Background.State.Front: return WallFront;
                default: return null;
            }
        }
    }
}
