// Stand-in for the AutoWrapper package (not served here): only the attribute that the program uses.
// The program does not wrap its responses, so the attribute only marks what AutoWrapper would leave alone.
namespace AutoWrapper.Filters
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AutoWrapIgnoreAttribute : Attribute
    {
    }
}
