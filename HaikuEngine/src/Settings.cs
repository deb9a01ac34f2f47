/*
 * Two ordered scales of settings steps, numbered from 0 in declaration order.
 */
namespace Haiku.Engine
{
    public enum Sensitivity
    {
        VeryLow,
        Low,
        Normal,
        High,
        VeryHigh
    }

    public enum Volume
    {
        Off,
        VeryLow,
        Low,
        Normal,
        High,
        VeryHigh
    }
}
