// Marks a weapon whose ammo is shown as a percentage.
public interface IPercentageWeapon
{
}
