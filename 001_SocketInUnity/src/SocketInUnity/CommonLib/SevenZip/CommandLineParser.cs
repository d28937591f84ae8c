/*
 * Enum of command-line switch types with explicit numeric values.
 */
namespace SevenZip.CommandLineParser
{
    public enum SwitchType
    {
        Simple = 0,
        PostMinus = 1,
        LimitedPostString = 2,
        UnLimitedPostString = 3,
        PostChar = 4,
    }
}
