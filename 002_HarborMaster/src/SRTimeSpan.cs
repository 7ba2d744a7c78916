/*
 * A duration held as whole seconds, with day, hour, minute and second breakdowns and a short text
 * form showing the largest nonzero units. Equality, hashing and addition all work on that one
 * seconds count.
 */
using System;

public struct SRTimeSpan
{
  public SRTimeSpan(int _SecondsSinceReferenceDate) {  this.m_Seconds = _SecondsSinceReferenceDate;}
  /// <summary>
  /// The int cast truncates fractional seconds, so 90.9 seconds becomes 90.
  /// </summary>
  public SRTimeSpan(TimeSpan _TimeSpan) { this.m_Seconds = (int) _TimeSpan.TotalSeconds; }
	
	/// <summary>
	/// Sentinel for an unset span; IsZeroOrInvalid matches both this and Zero.
	/// </summary>
	public static readonly SRTimeSpan Invalid	= new SRTimeSpan(int.MinValue);
	public static readonly SRTimeSpan Zero		= new SRTimeSpan(0);

  public int SecondsTotal { get { return this.m_Seconds; } set { this.m_Seconds = value; } }
  public override int GetHashCode() { return (this.m_Seconds); }
	public override bool Equals(object _Other) { SRTimeSpan sRTimeSpan = (SRTimeSpan) _Other; return this == sRTimeSpan; }

  /// <summary>
  /// Each unit is the remainder left after the larger unit, e.g. 90061 seconds gives 1 day, 1 hour,
  /// 1 minute, 1 second.
  /// </summary>
  public int Seconds() { return this.m_Seconds % 60; }
  
  public int Minutes() { return (this.m_Seconds / 60) % 60; }

  public int Hours() { return (this.m_Seconds / 3600) % 24; }
	
	public int Days() { return this.m_Seconds / 86400; }
	
	public bool IsZeroOrInvalid() { return ((this == Zero) || (this == Invalid)); }
	
	public override string ToString() { return this.GetTimeString(); }
	
	public string GetTimeString()
	{
		string qualifier = string.Empty;
		
		int components	= 0;
		int days		= this.Days();
		int hours		= this.Hours();
		int minutes		= this.Minutes();
		int seconds		= this.Seconds();
		
		if( days > 0 )
		{
			qualifier += days + "d";
			++components;
		}
		
		if( hours > 0 )
		{
			if( components > 0 ) qualifier += " ";
			
			qualifier += hours + "h";
			++components;
		}
		
		// Only minutes and seconds are capped at two components; days and hours always appear when
		// nonzero, so 90061 seconds prints "1d 1h" and 86405 prints "1d 5s".
		if( minutes > 0 && components < 2 )
		{
			if( components > 0 ) qualifier += " ";
			
			qualifier += minutes + "m";
			++components;
		}
		
		if( seconds > 0 && components < 2 )
		{
			if( components > 0 ) qualifier += " ";
			
			qualifier += seconds + "s";
		}
		
		// Zero and negative spans, including Invalid, give an empty string because every unit
		// check needs a positive value.
		return qualifier;
	}

	public static bool operator ==(SRTimeSpan _A, SRTimeSpan _B) { return _A.m_Seconds == _B.m_Seconds; }
	public static bool operator !=(SRTimeSpan _A, SRTimeSpan _B) { return _A.m_Seconds != _B.m_Seconds; }
	public static SRTimeSpan operator +(SRTimeSpan c1, SRTimeSpan c2) { return new SRTimeSpan(c1.m_Seconds + c2.m_Seconds); }
	
  int m_Seconds;
}
