/*
 * MethodName returns the fixed text "Method" for any argument, including null.
 */
namespace AssemblyCSharp
{
    public static class ReflectionExtensions
    {
        public static string MethodName(object method)
        {
            return "Method";
        }
    }
}
