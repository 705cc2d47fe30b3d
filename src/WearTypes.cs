/*
 * Equipment slot flags, powers of two from Head=2 to ArmorSlot=128.
 */
using System;

[Flags]
public enum WearTypes
{
    None=0,
    Head=2,
    Body=4,
    LeftHand=8,
    RightHand=16,
    Legs=32,
    QuickSelect=64,
    ArmorSlot = 128
}
