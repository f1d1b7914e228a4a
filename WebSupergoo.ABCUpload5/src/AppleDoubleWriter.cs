/*
 * Writes a decoded MacBinary file to disk. The data fork goes to the given path. When streams are
 * enabled, the resource fork and Finder info go to the named streams AFP_Resource and AFP_AfpInfo,
 * which are appended to that path after a colon. Write writes the data fork first and then the
 * streams, and deletes the data-fork file if stream writing throws. AfpInfoBlock builds the
 * 60-byte info record, keeping any existing header bytes and stamping type, creator and Finder
 * flags over them. Overwrite defaults to false and streams to true.
 */
namespace WebSupergoo.ABCUpload5 {
  using System.IO;
  using System;

  internal class AppleDoubleWriter {
    bool useStreams;
    MacBinaryHeader macBinary;
    bool overwrite;

    protected void WriteStreams(string inPath) {
      string dpath=inPath+":AFP_Resource";
      string ipath=inPath+":AFP_AfpInfo";
      Stream data=this.macBinary.ResourceFork;
      // An empty resource fork writes no AFP_Resource stream, but the info stream below is still
      // written.
      if (data.Length > 0) {
        FileHelper.WriteStream(dpath, this.overwrite, data);
      }
      AfpInfoBlock info = new AfpInfoBlock();
      // If the existing info stream cannot be read, for example because it does not exist yet, the
      // exception is swallowed and the default header from the constructor is kept.
      try {
        //read any existing info:
        //this preserves fields like Location, View, lock, invalid, bundle, busy
        info.CopyHeader(FileHelper.ReadAllBytes(ipath));
      } catch {}
      info.SetFinderInfo(this.macBinary.TypeCode, this.macBinary.CreatorCode, this.macBinary.FinderFlags1, this.macBinary.FinderFlags2);

      //write finder info
      FileHelper.WriteAllBytes(ipath, this.overwrite, info.data, 0, info.size);
    }

    public void SetUseStreams(bool inUseStreams) {
      this.useStreams = inUseStreams;
    }

    public void Write(string inPath) {
      this.WriteDataFork(inPath);
      try {
        if (this.useStreams) {
          this.WriteStreams(inPath);
        }
      } catch (Exception ex) {
        File.Delete(inPath);
        throw ex;
      }
    }

    protected void WriteDataFork(string inPath) {
      //write data fork to disk
      FileHelper.WriteStream(inPath, this.overwrite, this.macBinary.DataFork);
    }

    public AppleDoubleWriter(MacBinaryHeader inMacBinary) {
      this.macBinary = inMacBinary;
      this.useStreams = true;
      this.overwrite = false;
    }

    public void SetOverwrite(bool inOverwrite) {
      this.overwrite = inOverwrite;
    }

    public class AfpInfoBlock {

      public byte[] data;
      public int size;

      public AfpInfoBlock() {
        //default header values
        this.size = 60;
        this.data = new byte[this.size];
        this.data[0] = (byte)'A';
        this.data[1] = (byte)'F';
        this.data[2] = (byte)'P';
        this.data[3] = 0;
        this.data[4] =
        this.data[5] =
        this.data[6] =
        this.data[7] = 0;
        this.data[6] = 1;
        this.data[8] =
        this.data[9] =
        this.data[10] =
        this.data[11] = 0;
        this.data[12] =
        this.data[13] =
        this.data[14] =
        this.data[15] = 0;
        this.data[15] = 128;
      }

      public void SetFinderInfo(uint inType, uint inCreator, byte inAttr1, byte inAttr2) {
        byte[] bytes=MacCodec.CodeToBytes(inType);
        for (int xx=0; xx<4; xx++) {
          this.data[16+xx] = bytes[xx];
        }
        bytes = MacCodec.CodeToBytes(inCreator);
        for (int xx=0; xx<4; xx++) {
          this.data[20+xx] = bytes[xx];
        }
        // The two lowest bits of each flag byte are cleared, so 0xFF becomes 0xFC.
        this.data[24] = (byte)(inAttr1 & 0xfc);
        this.data[25] = (byte)(inAttr2 & 0xfc);
      }

      public void CopyHeader(byte[] inData) {
        // At most 60 bytes are copied. A shorter existing record replaces only its own length and
        // leaves the remaining defaults in place, and SetFinderInfo then overwrites bytes 16 to 25
        // after this copy.
        int x=inData.Length > this.size ? this.size : inData.Length;
        Array.Copy(inData, 0, this.data, 0, x);
      }
    }
  }
}
