/*
 * Describes a rectangular membrane on the slot grid by two opposite corner points, which protobuf
 * serializes; every other corner and the size are derived from them on each access. The corner
 * properties sort the two points so that topLeft has the smaller x and the larger y, so start and
 * end can be given in any order. The hit tests first check membraneRect and then sort a position
 * into the border, the strict interior, or either. CornersOffGrid checks the derived corners
 * against the Grid slot counts.
 */
using System;
using UnityEngine;

[ProtoBuf.ProtoContract]
public class Membrane
{
	[ProtoBuf.ProtoMember(1, IsRequired = true)]
	public Vector2 start;

	[ProtoBuf.ProtoMember(2, IsRequired = true)]
	public Vector2 end;

	/// <summary>
	/// For start (6,1) and end (2,5), topLeft is (2,5) and bottomRight is (6,1).
	/// </summary>
	public Vector2 topLeft => new Vector2((!(start.x < end.x)) ? end.x : start.x, (!(start.y > end.y)) ? end.y : start.y);

	public Vector2 bottomRight => new Vector2((!(start.x > end.x)) ? end.x : start.x, (!(start.y < end.y)) ? end.y : start.y);

	public Vector2 topRight => new Vector2(bottomRight.x, topLeft.y);

	public Vector2 bottomLeft => new Vector2(topLeft.x, bottomRight.y);

	[System.Xml.Serialization.XmlIgnore]
	[ProtoBuf.ProtoIgnore]
	public int height => Mathf.Abs((int)topLeft.y - (int)bottomRight.y) + 1;

	[ProtoBuf.ProtoIgnore]
	[System.Xml.Serialization.XmlIgnore]
	public int width => Mathf.Abs((int)bottomRight.x - (int)topLeft.x) + 1;

	/// <summary>
	/// The height is negative, so the rect extends downward from topLeft; Contains with
	/// allowInverse accepts that.
	/// </summary>
	public Rect membraneRect => new Rect(topLeft, new Vector2(width, 0f - (float)height));

	public Membrane()
	{
	}

	public Membrane(Vector2 _start, Vector2 _end)
	{
		start = _start;
		end = _end;
	}

	public bool IsOnMembrane(int x, int y)
	{
		return IsOnMembrane(new Vector2(x, y));
	}

	public bool IsOnMembrane(Vector2 pos)
	{
		int x = (int)pos.x;
		int y = (int)pos.y;
		if (!membraneRect.Contains(pos, allowInverse: true))
		{
			return false;
		}
		// True on the top or bottom row within the x span, or on the left or right column within
		// the y span.
		if ((x >= topLeft.x && x <= topRight.x && (y == start.y || y == end.y)) || ((x == start.x || x == end.x) && y >= bottomLeft.y && y <= topLeft.y))
		{
			return true;
		}
		return false;
	}

	public bool IsOnTopEdge(Vector2 pos)
	{
		if (pos.y == topLeft.y)
		{
			return true;
		}
		return false;
	}

	public bool IsOnCorner(Vector2 pos)
	{
		if (pos == topLeft || pos == topRight || pos == bottomLeft || pos == bottomRight)
		{
			return true;
		}
		return false;
	}

	public bool IsInsideMembrane(Vector2 pos)
	{
		int x = (int)pos.x;
		int y = (int)pos.y;
		if (!membraneRect.Contains(pos, allowInverse: true))
		{
			return false;
		}
		// A position counts as interior only when its truncated coordinates lie on none of the
		// four border lines.
		if (x != start.x && x != end.x && y != start.y && y != end.y)
		{
			return true;
		}
		return false;
	}

	public bool IsOnOrInMembrane(Vector2 pos)
	{
		if (membraneRect.Contains(pos, allowInverse: true))
		{
			return true;
		}
		return false;
	}

	public int CornersOffGrid()
	{
		int num = 0;
		// Each corner outside 0 to slot count minus one adds one, so the result ranges from 0 to
		// 4.
		if (topLeft.x < 0f || topLeft.x >= (float)Grid.horizontalSlots || topLeft.y < 0f || topLeft.y >= (float)Grid.verticalSlots)
		{
			num++;
		}
		if (bottomRight.x < 0f || bottomRight.x >= (float)Grid.horizontalSlots || bottomRight.y < 0f || bottomRight.y >= (float)Grid.verticalSlots)
		{
			num++;
		}
		if (topRight.x < 0f || topRight.x >= (float)Grid.horizontalSlots || topRight.y < 0f || topRight.y >= (float)Grid.verticalSlots)
		{
			num++;
		}
		if (bottomLeft.x < 0f || bottomLeft.x >= (float)Grid.horizontalSlots || bottomLeft.y < 0f || bottomLeft.y >= (float)Grid.verticalSlots)
		{
			num++;
		}
		return num;
	}
}
