namespace Simulation
{
    /// <summary>
    /// Damage about to hit one cube. A shield in front of the cube may take part of it: it lowers
    /// damage and adds what it took to absorbedDamage.
    /// </summary>
    internal sealed class ShieldDamageDependency
    {
        public int damage;
        public int absorbedDamage;

        public ShieldDamageDependency(int _damage)
        {
            damage = _damage;
        }

        public void Absorb(int amount)
        {
            if (amount > damage)
                amount = damage;
            damage -= amount;
            absorbedDamage += amount;
        }
    }
}
