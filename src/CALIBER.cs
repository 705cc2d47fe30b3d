/// <summary>
/// Ammunition kinds: NoAmmo -1, None 0, the rest counting up from 1.
/// </summary>
public enum CALIBER
{
	NoAmmo = -1,
	None = 0,
	_9х19,
	_9х18,
	_9x21,
	_9х39,
	_5x56x45,
	_5x45x39,
	_5x7x28,
	_7x62x54,
	_7x62x51,
	_7x62х39,
	_0x45,
	_0x223,
	_12х70,
	_12x76,
	_12x7x99,
	_40x105,

	Napalm,
	Arrows,

	SmallBattery,
	LargeBattery,

	_44Magnum,
	_357Magnum,

	_40mm,
	Bolt
}
