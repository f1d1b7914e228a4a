/*
 * Locates one resource, by type code and ID, inside a resource fork held in a MacCodec stream, and
 * reports its data offset and length. Load must run first: it keeps the stream and reads the
 * 16-byte header at offset 0. Validate checks the header words against each other and the stream
 * length. FindResource follows the map read at the header's second word, then the type entries,
 * the matching type's references and the length word before the data. The nested readers share the
 * stream and reposition it for each field; if a range check fails, both outputs stay 0.
 */
namespace WebSupergoo.ABCUpload5 {
  using System;

  internal class ResourceForkParser {
    ResourceForkParser.Trailer trailer;
    ResourceForkParser.EntryTable entry;
    ResourceForkParser.ListHeader list;
    ResourceForkParser.ArchiveHeader header;
    MacCodec stream;
    ResourceForkParser.NameRecord record;

    public void Load(MacCodec inStream) {
      this.stream = inStream;
      this.header.Read(inStream, 0);
    }

    /// <summary>
    /// Both outputs are zeroed first, so every early return reports not found.
    /// </summary>
    public void FindResource(uint inType, ushort inID, out int outData, out int outLen) {
      // End offsets are exclusive, so the checks below compare them with the length.
      int flen = (int)this.stream.Length;
      int numRsrc = 0;
      int asize = 0;
      int i=0;
      outData = 0;
      outLen = 0;
      this.trailer.Read(this.stream, this.header.DataLength);
      if (this.trailer.Start+this.header.MetaLength > flen) {
        return;
      }
      // Type entries begin at the map start plus the word read at map offset 24 (EntryCount), plus
      // 2.
      this.entry.Read(this.stream, this.trailer.Start+this.trailer.EntryCount+2);
      if (this.entry.Offset > flen) {
        return;
      }
      numRsrc=this.trailer.Flags+1;
      // All type entries must fit in the stream; for example, entries at 300 with 3 types need
      // 300+24 within the length.
      if (this.entry.Offset+this.entry.Size*numRsrc > flen) {
        return;
      }
      this.record.Start = 0;
      // Entries are 8 bytes apart, and the loop stops at the first one whose type equals inType.
      // Its Flags plus one gives the number of 12-byte records to scan.
      for (i=0; i<numRsrc; i++) {
        if (this.entry.ResourceType == inType) {
          this.record.Read(this.stream, this.trailer.Start+this.trailer.EntryCount+this.entry.Index);
          asize=this.entry.Flags+1;
          break;
        }
        this.entry.Read(this.stream, this.entry.Offset+this.entry.Size);
      }
      // Start stays 0 when no type matched, which signals not found; list.Offset plays the same
      // role below.
      if (this.record.Start == 0) {
        return;
      }
      if (this.record.Start+this.record.RecordSize*asize > flen) {
        return;
      }
      this.list.Offset = 0;
      for (i=0; i<asize; i++) {
        if (this.record.Id == inID) {
          // The length word is read at DataOffset plus the record's 24-bit value.
          this.list.Read(this.stream, this.header.DataOffset+this.record.Value);
          break;
        }
        this.record.Read(this.stream, this.record.Start+this.record.RecordSize);
      }
      if (this.list.Offset == 0) {
        return;
      }
      if (this.list.Count < 0) {
        return;
      }
      if (this.list.Offset+this.list.Size+this.list.Count > flen) {
        return;
      }
      // Data starts after its 4-byte length.
      outData = this.list.Offset+this.list.Size;
      outLen = this.list.Count;
    }

    /// <summary>
    /// The header words pair up by position. The first and third words form one region and the
    /// second and fourth another; the earlier region must fit before the later one, and the later
    /// one must end exactly at the stream length. For example, 256, 1000, 500 and 100 with a length
    /// of 1100 pass, since 256+500 ≤ 1000 and 1000+100 = 1100.
    /// </summary>
    public bool Validate() {
      if (this.stream.Length < this.header.Size) {
        return false;
      }
      if (this.header.DataOffset < this.header.Size) {
        return false;
      }
      if (this.header.DataLength < this.header.Size) {
        return false;
      }
      if (this.header.MetaOffset < 0) {
        return false;
      }
      if (this.header.MetaLength < 0) {
        return false;
      }
      if (this.header.DataOffset > this.header.DataLength) {
        if (this.header.DataLength+this.header.MetaLength > this.header.DataOffset) {
          return false;
        }
        if (this.header.DataOffset+this.header.MetaOffset != this.stream.Length) {
          return false;
        }
      } else {
        if (this.header.DataOffset+this.header.MetaOffset > this.header.DataLength) {
          return false;
        }
        if (this.header.DataLength+this.header.MetaLength != this.stream.Length) {
          return false;
        }
      }
      return true;
    }

    public ResourceForkParser() {
      this.stream = null;
      this.header = new ResourceForkParser.ArchiveHeader();
      this.trailer = new ResourceForkParser.Trailer();
      this.entry = new ResourceForkParser.EntryTable();
      this.record = new ResourceForkParser.NameRecord();
      this.list = new ResourceForkParser.ListHeader();
    }


    class EntryTable {
      public ushort Flags;
      public int Offset;
      public int Size;
      public ushort Index;
      public uint ResourceType;

      public void Read(MacCodec inStream, int inOffset) {
        this.Size = 8;
        this.Offset = inOffset;
        inStream.Position = this.Offset;
        this.ResourceType = inStream.ReadUInt32();
        inStream.Position = this.Offset+4;
        this.Flags = inStream.ReadUInt16();
        inStream.Position = this.Offset+6;
        this.Index = inStream.ReadUInt16();
      }
    }

    class ListHeader {
      public int Count;
      public int Size;
      public int Offset;

      public void Read(MacCodec inStream, int inOffset) {
        this.Size = 4;
        this.Offset = inOffset;
        inStream.Position = this.Offset;
        this.Count = inStream.ReadInt32();
      }
    }

    class ArchiveHeader {
      public int DataLength;
      public int Offset;
      public int Size;
      public int DataOffset;
      public int MetaLength;
      public int MetaOffset;

      /// <summary>
      /// Words at 0, 4, 8 and 12 fill DataOffset, DataLength, MetaOffset and MetaLength in that
      /// order.
      /// </summary>
      public void Read(MacCodec inStream, int inOffset) {
        this.Size = 16;
        this.Offset = inOffset;
        inStream.Position = this.Offset;
        this.DataOffset = inStream.ReadInt32();
        inStream.Position = this.Offset+4;
        this.DataLength = inStream.ReadInt32();
        inStream.Position = this.Offset+8;
        this.MetaOffset = inStream.ReadInt32();
        inStream.Position = this.Offset+12;
        this.MetaLength = inStream.ReadInt32();
      }
    }
    class NameRecord {
      public int Value;
      public ushort Id;
      public int Start;
      public int RecordSize;

      public void Read(MacCodec inStream, int inOffset) {
        this.RecordSize = 12;
        this.Start = inOffset;
        inStream.Position = this.Start;
        this.Id = inStream.ReadUInt16();
        inStream.Position = this.Start+4;
        this.Value = inStream.ReadInt32();
        // Keeps the low 24 bits, the data offset; the high byte holds the attributes.
        this.Value = this.Value & 0xffffff;
      }
    }
    class Trailer {
      public int Start;
      public ushort Flags;
      public ushort EntryCount;

      public void Read(MacCodec inStream, int inOffset) {
        this.Start = inOffset;
        inStream.Position = this.Start+24;
        this.EntryCount = inStream.ReadUInt16();
        inStream.Position = this.Start+28;
        this.Flags = inStream.ReadUInt16();
      }
    }
  }
}
