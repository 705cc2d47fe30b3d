/// <summary>
/// Seven cheat code words, each a static readonly string named for its effect; the class holds only
/// these values.
/// </summary>
public static class Cheats
{
    public static readonly string HealthCheat = "the_sun_heal_me";
    public static readonly string DamageCheat = "the_sun_of_life";
    public static readonly string EnergyCheat = "the_sun_energy";
    public static readonly string MoneyCheat = "the_sun_gold";
    public static readonly string RunSpeedCheat = "the_sun_run_forest";
    public static readonly string GodmodeCheat = "the_sun_godmode";
    public static readonly string JumpCheat = "the_sun_is_waiting";
}
