// Stand-in for Microsoft.JScript (the JScript .NET runtime), which no registry serves for .NET:
// GlobalObject.escape and unescape hand on to the global escape and unescape of Jint.
using Jint;

namespace Microsoft.JScript
{
    /// <summary>
    /// JavaScript global functions
    /// </summary>
    public class GlobalObject
    {
        /// <summary>
        /// JavaScript escape(): %XX for Latin-1, %uXXXX above it
        /// </summary>
        public static string escape(object @string)
        {
            return new Engine().Invoke("escape", @string).AsString();
        }

        /// <summary>
        /// JavaScript unescape(): the inverse of escape()
        /// </summary>
        public static string unescape(object @string)
        {
            return new Engine().Invoke("unescape", @string).AsString();
        }
    }
}
