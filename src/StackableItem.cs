/*
 * Base for items that stack: it keeps the count in m_count, raises OnUpdateCount whenever Count is
 * assigned, scales weight by the count and treats two stacks as equal when their icon paths match.
 */
using System;
using Mono.Data.Sqlite;

public abstract class StackableItem : BaseItem, IEquatable<StackableItem>
{
	public Action<int> OnUpdateCount;

	public abstract StackableItem Copy( int count );

	public StackableItem( string table,
						  int id,
						  string name,
						  string description,
						  float weight,
						  float price,
						  ItemSize iconSize,
						  string iconPath,
						  string pickUpPath,
						  int count,
						  WearTypes wearType,
						  WearState wearState ) : base( table,
														id,
														name,
														description,
														weight,
														price,
														iconSize,
														iconPath,
														pickUpPath,
														wearType,
														wearState )
	{
		m_count = count;
	}

	public override int Count {
		get { return m_count; }
		// Raised on every assignment, even when the value is unchanged; constructors and
		// Copy(count) write m_count and skip it.
		set {
			m_count = value;
			if ( OnUpdateCount != null ) {
				OnUpdateCount( m_count );
			}
		}
	}

	public override float TotalWeight {
		// Per-unit weight times count; for example, 0.5 with 4 units gives 2.
		get { return Weight * m_count; }
	}

	public bool Equals( StackableItem other )
	{
		if ( ReferenceEquals( null, other ) ) {
			return false;
		}
		if ( ReferenceEquals( this, other ) ) {
			return true;
		}

		// Equality ignores count, id and type, so a stack of 5 and a stack of 1 with the same icon
		// path are equal.
		if ( IconPath.Equals( other.IconPath ) ) {
			return true;
		}

		return false;
	}

	public override bool Equals( System.Object obj )
	{
		if ( !( obj is StackableItem ) ) {
			return false;
		}

		return Equals( (StackableItem)obj );
	}

	public override int GetHashCode()
	{
		// Hashes the same field Equals compares, so equal stacks give equal hash codes.
		return IconPath.GetHashCode();
	}
}
