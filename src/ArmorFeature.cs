/*
 * Holds an armor bonus: a kind plus an inherited Power value set at construction. Equality and
 * hashing look only at the kind and ignore Power.
 */
using System;

public class ArmorFeature : Feature, IEquatable<ArmorFeature>
{
    public ArmorFeature(TYPE type, int power)
    {
        this.Type = type;
        this.Power = power;
    }

    public TYPE Type { get; private set; }

    public bool Equals(ArmorFeature other)
    {
        if (ReferenceEquals(other, null)) { return false; }
        if (ReferenceEquals(this, other)) { return true; }

        // Power is ignored, so hash sets treat two features of one kind as duplicates.
        return Type == other.Type;
    }

    public override bool Equals(object obj)
    {
        if (!(obj is ArmorFeature)) { return false; }
        return Equals((ArmorFeature)obj);
    }

    public override int GetHashCode()
    {
        return Type.GetHashCode();
    }

    public enum TYPE
    {
        Chemical,
        Heat,
        Psycho,
        Radiation,
        Slowdown,
        SlotsCount,
    }
}
