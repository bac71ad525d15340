using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A corridor between two rooms. Rooms sit in separate grid slots, so they are apart along x
	/// or along y; the corridor leaves the nearer room through the side facing the other, turns in
	/// the gap between them and enters the other room through its facing side. Where it crosses
	/// either room's wall ring it leaves door cells for Room.PostProcess to trim.
	/// </summary>
	public class Connection
	{
		public enum PointSelect
		{
			/// <summary>
			/// The corridor starts at a random cell inside the room.
			/// </summary>
			Random,
		}

		private int m_width;
		private PointSelect m_room1Point;
		private PointSelect m_room2Point;

		public Connection(Room room1, Room room2, int width, PointSelect room1Point, PointSelect room2Point)
		{
			Room1 = room1;
			Room2 = room2;
			m_width = width;
			m_room1Point = room1Point;
			m_room2Point = room2Point;
		}

		public Room Room1 { get; private set; }
		public Room Room2 { get; private set; }

		/// <summary>
		/// Set once Instance has run, whether or not a corridor could be carved.
		/// </summary>
		public bool Instanced { get; private set; }

		/// <summary>
		/// Carves the corridor as floor. Its width is narrowed to fit inside both rooms and the gap
		/// between them.
		/// </summary>
		public void Instance(Map map)
		{
			Instanced = true;

			MapRect rect1 = Room1.BoundingBox;
			MapRect rect2 = Room2.BoundingBox;
			// Work in (u, v): u is the axis the rooms are apart on, v the other.
			bool alongX;
			if (rect1.Max.X < rect2.Min.X || rect2.Max.X < rect1.Min.X)
			{
				alongX = true;
			}
			else if (rect1.Max.Y < rect2.Min.Y || rect2.Max.Y < rect1.Min.Y)
			{
				alongX = false;
			}
			else
			{
				Debug.LogError("Rooms " + Room1.Id + " and " + Room2.Id + " overlap; no corridor between them");
				return;
			}

			bool room1First = alongX ? (rect1.Min.X < rect2.Min.X) : (rect1.Min.Y < rect2.Min.Y);
			MapRect near = toUV(room1First ? rect1 : rect2, alongX);
			MapRect far = toUV(room1First ? rect2 : rect1, alongX);
			PointSelect nearPoint = room1First ? m_room1Point : m_room2Point;
			PointSelect farPoint = room1First ? m_room2Point : m_room1Point;

			// Cells strictly between the two wall rings, and strictly inside each ring across v.
			int gap = far.Min.X - near.Max.X - 1;
			int width = Mathf.Min(m_width, Mathf.Min(gap, Mathf.Min(near.Max.Y - near.Min.Y - 1, far.Max.Y - far.Min.Y - 1)));
			if (width < 1)
			{
				Debug.LogError("No room for a corridor between rooms " + Room1.Id + " and " + Room2.Id);
				return;
			}

			MapCoord start = selectPoint(map.Rand, near, width, nearPoint);
			MapCoord end = selectPoint(map.Rand, far, width, farPoint);
			int turnU = near.Max.X + 1 + (gap - width) / 2;

			carve(map, alongX, start.X, turnU + width - 1, start.Y, start.Y + width - 1);
			carve(map, alongX, turnU, turnU + width - 1, Mathf.Min(start.Y, end.Y), Mathf.Max(start.Y, end.Y) + width - 1);
			carve(map, alongX, turnU, end.X, end.Y, end.Y + width - 1);
		}

		private static MapRect toUV(MapRect rect, bool alongX)
		{
			if (alongX)
			{
				return rect;
			}
			return new MapRect(new MapCoord(rect.Min.Y, rect.Min.X), new MapCoord(rect.Max.Y, rect.Max.X));
		}

		/// <summary>
		/// A cell inside the room's wall ring, in (u, v), with room below it for the corridor's
		/// width across v.
		/// </summary>
		private static MapCoord selectPoint(System.Random rand, MapRect room, int width, PointSelect pointSelect)
		{
			int u = rand.Next(room.Min.X + 1, room.Max.X);
			int v = rand.Next(room.Min.Y + 1, room.Max.Y - width + 1);
			return new MapCoord(u, v);
		}

		/// <summary>
		/// Lays floor on every cell of the (u, v) rect, bounds inclusive in any order, and marks
		/// the cells that lie on either room's wall ring as doors.
		/// </summary>
		private void carve(Map map, bool alongX, int u0, int u1, int v0, int v1)
		{
			for (int v = Mathf.Min(v0, v1); v <= Mathf.Max(v0, v1); ++v)
			{
				for (int u = Mathf.Min(u0, u1); u <= Mathf.Max(u0, u1); ++u)
				{
					int x = alongX ? u : v;
					int y = alongX ? v : u;
					map.AddFloor(x, y, Map.AddFloorFlag.None);
					Cell cell = map.GetCell(x, y);
					if (cell != null && (isOnRing(Room1.BoundingBox, x, y) || isOnRing(Room2.BoundingBox, x, y)))
					{
						// A door in a top or bottom wall opens one way, in a side wall the other.
						cell.DoorDirection = alongX ? Door.Direction.OpenToRightHingeLeft : Door.Direction.OpenToLeftHingeRight;
					}
				}
			}
		}

		private static bool isOnRing(MapRect rect, int x, int y)
		{
			if (x < rect.Min.X || x > rect.Max.X || y < rect.Min.Y || y > rect.Max.Y)
			{
				return false;
			}
			return x == rect.Min.X || x == rect.Max.X || y == rect.Min.Y || y == rect.Max.Y;
		}
	}
}
