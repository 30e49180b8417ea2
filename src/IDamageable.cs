/// <summary>
/// Lets a caller hand a damage amount to any object that takes damage, without knowing its type.
/// </summary>
public interface IDamageable
{
    void AddDamage(int damage);
}
