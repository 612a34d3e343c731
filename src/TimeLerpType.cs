/*
 * Declares the two time interpolation modes, with the values 0 and 1.
 */
namespace WeatherModule
{
    public enum TimeLerpType
    {
        Normal = 0,
        PreSpan = 1,
    }
}
