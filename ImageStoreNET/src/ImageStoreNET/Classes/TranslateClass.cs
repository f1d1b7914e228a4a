using ImageStoreNET.Classes.Data;

namespace ImageStoreNET.Classes
{
    /// <summary>
    /// The image bank's texts in the user's language, by language-file key.
    /// </summary>
    public static class TranslateClass
    {
        /// <summary>The text of the key, or the key itself when there is none.</summary>
        public static string Translate(string key)
        {
            return DataFactory.Instance.IConfig.Translate(key, key);
        }
    }
}
