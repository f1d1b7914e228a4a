namespace ImageStoreNET.Classes.Data
{
    /// <summary>
    /// Where a file is kept. The mirroring code names the same places two ways: Database and Original
    /// are the stored originals, Internal and File the edited copies that a URL names by file name.
    /// </summary>
    public enum ImageStorageTypes
    {
        OriginalImages,
        ConvertedImages,
        EditedImages,
        ExternalImages,
        TempImages,
        ShoppingOrder,
        ExtensionImages,
        Database = OriginalImages,
        Original = OriginalImages,
        Internal = EditedImages,
        File = EditedImages
    }

    /// <summary>
    /// Modes of the image bank's picker dialog (query parameter ApplicationMode2), combined as flags.
    /// </summary>
    [System.Flags]
    public enum ApplicationModes2
    {
        insertImageAndExit = 1,
        hideShowImageButton = 2,
        hideShowLinkButton = 4
    }
}
