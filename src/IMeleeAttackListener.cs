/// <summary>
/// Listener contract receiving each melee attack by its string name.
/// </summary>
public interface IMeleeAttackListener
{
	void Attack (string attackName);
}
