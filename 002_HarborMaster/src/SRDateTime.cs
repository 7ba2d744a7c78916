/*
 * Stores an instant as a signed count of whole seconds from ReferenceDate and converts it to and
 * from System.DateTime. Now truncates the elapsed UTC time to whole seconds, and ToSystemDateTime
 * adds the count back and shifts the result to local time. Equality, ordering and hashing all use
 * the raw count. Subtracting two instants gives an SRTimeSpan, and adding or subtracting an
 * SRTimeSpan moves the instant by its SecondsTotal.
 */
using System;

/// <summary>
/// A point in time as whole seconds since ReferenceDate (UTC), the twin of SRTimeSpan. The game
/// service sends its times in this form.
/// </summary>
public struct SRDateTime
{
	public static readonly DateTime ReferenceDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
	/// <summary>
	/// Invalid is an ordinary value holding int.MinValue, so it orders below every other instant.
	/// </summary>
	public static readonly SRDateTime Invalid = new SRDateTime(int.MinValue);

	public SRDateTime(int _SecondsSinceReferenceDate) { this.m_Seconds = _SecondsSinceReferenceDate; }

	public int Seconds { get { return this.m_Seconds; } set { this.m_Seconds = value; } }

	public static SRDateTime Now()
	{
		// The int cast drops the fractional second, so 12.9 seconds past a whole count gives 12.
		return new SRDateTime((int)DateTime.UtcNow.Subtract(ReferenceDate).TotalSeconds);
	}

	public DateTime ToSystemDateTime()
	{
		// The sum is a UTC DateTime, and ToLocalTime converts it to the machine's zone.
		return ReferenceDate.AddSeconds(this.m_Seconds).ToLocalTime();
	}

	public override int GetHashCode() { return this.m_Seconds; }
	public override bool Equals(object _Other) { return _Other is SRDateTime && this == (SRDateTime)_Other; }
	public override string ToString() { return this.m_Seconds.ToString(); }

	public static bool operator ==(SRDateTime _A, SRDateTime _B) { return _A.m_Seconds == _B.m_Seconds; }
	public static bool operator !=(SRDateTime _A, SRDateTime _B) { return _A.m_Seconds != _B.m_Seconds; }
	public static bool operator <(SRDateTime _A, SRDateTime _B) { return _A.m_Seconds < _B.m_Seconds; }
	public static bool operator >(SRDateTime _A, SRDateTime _B) { return _A.m_Seconds > _B.m_Seconds; }
	public static bool operator <=(SRDateTime _A, SRDateTime _B) { return _A.m_Seconds <= _B.m_Seconds; }
	public static bool operator >=(SRDateTime _A, SRDateTime _B) { return _A.m_Seconds >= _B.m_Seconds; }
	public static SRTimeSpan operator -(SRDateTime _A, SRDateTime _B) { return new SRTimeSpan(_A.m_Seconds - _B.m_Seconds); }
	public static SRDateTime operator +(SRDateTime _A, SRTimeSpan _B) { return new SRDateTime(_A.m_Seconds + _B.SecondsTotal); }
	public static SRDateTime operator -(SRDateTime _A, SRTimeSpan _B) { return new SRDateTime(_A.m_Seconds - _B.SecondsTotal); }

	int m_Seconds;
}
