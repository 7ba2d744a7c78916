using UnityEngine;

/// <summary>
/// A tile position on the harbour's staggered isometric grid: odd rows are shifted right by half
/// a tile, and a building's footprint runs along the diamond edges (x down-right, y up-right).
/// </summary>
public struct SGridPos
{
	public int x;
	public int y;

	public static readonly SGridPos Invalid = new SGridPos(-1, -1);

	public SGridPos(int _x, int _y)
	{
		x = _x;
		y = _y;
	}

	public SGridPos(SGridPos _other)
	{
		x = _other.x;
		y = _other.y;
	}

	public bool IsValid()
	{
		return x >= 0 && y >= 0;
	}

	/// <summary>
	/// The tile reached from this one by _dx steps along the footprint's x axis and _dy along its
	/// y axis (the same stepping as tk2dTileMap.GetArea on an isometric map).
	/// </summary>
	public SGridPos GetRelativePosition(int _dx, int _dy)
	{
		int ry = y + _dy - _dx;
		int rx = (2 * x + (y & 1) + _dx + _dy - (ry & 1)) / 2;
		return new SGridPos(rx, ry);
	}

	public SGridPos GetRelativePosition(Vector2 _offset)
	{
		return GetRelativePosition((int)_offset.x, (int)_offset.y);
	}

	/// <summary>
	/// Parses the "x,y" form written by ToString; anything else gives Invalid.
	/// </summary>
	public static SGridPos FromString(string _str)
	{
		if (string.IsNullOrEmpty(_str))
			return Invalid;
		string[] parts = _str.Trim('(', ')', ' ').Split(',');
		int px, py;
		if (parts.Length != 2 || !int.TryParse(parts[0].Trim(), out px) || !int.TryParse(parts[1].Trim(), out py))
			return Invalid;
		return new SGridPos(px, py);
	}

	public override string ToString()
	{
		return x + "," + y;
	}

	public override bool Equals(object _other)
	{
		return _other is SGridPos && this == (SGridPos)_other;
	}

	public override int GetHashCode()
	{
		return (x * 397) ^ y;
	}

	public static bool operator ==(SGridPos _a, SGridPos _b) { return _a.x == _b.x && _a.y == _b.y; }
	public static bool operator !=(SGridPos _a, SGridPos _b) { return !(_a == _b); }
	public static SGridPos operator +(SGridPos _a, SGridPos _b) { return new SGridPos(_a.x + _b.x, _a.y + _b.y); }
}
