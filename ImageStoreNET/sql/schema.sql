-- The image bank's database (SQLite). DataFactory applies this file when the database named by the
-- setting ImageStoreNET.ConnectionString holds no tables yet.

CREATE TABLE Album (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    ParentAlbumId INTEGER NOT NULL DEFAULT 0,
    Name TEXT NOT NULL
);
-- Album 1 is the root album, the parent of every top album.
INSERT INTO Album (Id, ParentAlbumId, Name) VALUES (1, 0, 'Root');

-- One stored file; Filename is its name in the image folder.
CREATE TABLE DataObject (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    AlbumId INTEGER NOT NULL REFERENCES Album(Id),
    Filename TEXT NOT NULL,
    OriginalFilename TEXT NOT NULL,
    DateAdded TEXT NOT NULL,
    PhysicalFileSize INTEGER NOT NULL DEFAULT 0,
    Width INTEGER NOT NULL DEFAULT 0,
    Height INTEGER NOT NULL DEFAULT 0
);

CREATE TABLE Category (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL
);

CREATE TABLE DataObjectCategory (
    DataObjectId INTEGER NOT NULL,
    CategoryId INTEGER NOT NULL,
    PRIMARY KEY (DataObjectId, CategoryId)
);

-- Metadata fields, and the values a file has for them.
CREATE TABLE MetaData (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT NOT NULL,
    Description TEXT,
    MustBeEntered INTEGER NOT NULL DEFAULT 0,
    AlbumMustBeEntered INTEGER NOT NULL DEFAULT 0,
    UseAsAltText INTEGER NOT NULL DEFAULT 0,
    UseAsSystemAltText INTEGER NOT NULL DEFAULT 0,
    DefaultShow INTEGER NOT NULL DEFAULT 0,
    MetaDataTypeId INTEGER NOT NULL DEFAULT 1,
    SortOrder INTEGER NOT NULL DEFAULT -1
);

CREATE TABLE DataObjectMetaData (
    DataObjectId INTEGER NOT NULL,
    MetaDataId INTEGER NOT NULL,
    Value TEXT,
    PRIMARY KEY (DataObjectId, MetaDataId)
);

CREATE TABLE AlbumMetaData (
    AlbumId INTEGER NOT NULL,
    MetaDataId INTEGER NOT NULL,
    PRIMARY KEY (AlbumId, MetaDataId)
);

-- Output formats. System formats are the thumbnails; the others are the editors' own formats.
CREATE TABLE ConversionFormat (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    Name TEXT,
    ConversionFormatType INTEGER NOT NULL DEFAULT 1,
    Height INTEGER NOT NULL DEFAULT 0,
    Width INTEGER NOT NULL DEFAULT 0,
    Dpi INTEGER NOT NULL DEFAULT 0,
    KeepAspectRatio INTEGER NOT NULL DEFAULT 1,
    UnsharpMask INTEGER NOT NULL DEFAULT 0,
    IsSystemFormat INTEGER NOT NULL DEFAULT 0,
    ICCProfile TEXT,
    CompressionQuality INTEGER NOT NULL DEFAULT 0
);
INSERT INTO ConversionFormat (Name, Height, Width, IsSystemFormat) VALUES ('IconThumbnail', 32, 32, 1);
INSERT INTO ConversionFormat (Name, Height, Width, IsSystemFormat) VALUES ('SmallThumbnail', 100, 100, 1);
INSERT INTO ConversionFormat (Name, Height, Width, IsSystemFormat) VALUES ('BigThumbnail', 300, 300, 1);

CREATE TABLE AlbumConversionFormat (
    AlbumId INTEGER NOT NULL,
    ConversionFormatId INTEGER NOT NULL,
    PRIMARY KEY (AlbumId, ConversionFormatId)
);

-- Image references that a CMS page version holds, per page property.
CREATE TABLE UsedImage (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PageId INTEGER NOT NULL,
    WorkPageId INTEGER NOT NULL,
    PageDefinitionId INTEGER NOT NULL,
    ImageId INTEGER NOT NULL,
    Url TEXT NOT NULL
);
CREATE INDEX UsedImagePage ON UsedImage (PageId, WorkPageId);

-- Image lists of the PropertyImageList property, with their images and metadata in order.
CREATE TABLE ImageList (
    Id INTEGER PRIMARY KEY AUTOINCREMENT,
    PageId INTEGER NOT NULL,
    WorkPageId INTEGER NOT NULL,
    PageDefinitionId INTEGER NOT NULL,
    Cols INTEGER NOT NULL,
    Rows INTEGER NOT NULL,
    ViewThumbnailType INTEGER NOT NULL
);

CREATE TABLE ImageListImage (
    ImageListId INTEGER NOT NULL,
    SortOrder INTEGER NOT NULL,
    DataObjectId INTEGER NOT NULL
);

CREATE TABLE ImageListMetaData (
    ImageListId INTEGER NOT NULL,
    SortOrder INTEGER NOT NULL,
    MetaDataId INTEGER NOT NULL
);
