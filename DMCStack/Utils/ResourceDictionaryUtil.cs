using System.Windows;

namespace DMCStack.Utils
{
    /// <summary>
    /// The resource dictionary the programs look their error texts up in.
    /// </summary>
    public static class ResourceDictionaryUtil
    {
        public static ResourceDictionary Resources { get; set; }
    }
}
