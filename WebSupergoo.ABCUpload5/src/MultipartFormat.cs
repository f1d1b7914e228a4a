/*
 * Parses a multipart/form-data body that arrives in pieces and can write it back out.
 * MultipartParser.ParseBuffer appends each piece to a carry-over buffer and runs a state machine:
 * learn the boundary from the preamble, find the first boundary, skip its line break, read header
 * lines into the current MultipartPart, then copy body bytes until the next boundary. Bytes that
 * cannot be decided yet stay in the buffer for the next call. Each part keeps its raw header lines
 * and holds its body in memory or, for file parts when dumping is on, in a temp file. WriteTo
 * rebuilds the body from the parts.
 */
namespace WebSupergoo.ABCUpload5 {
  using System.Collections;
  using System.Web;
  using System;
  using System.Text;
  using System.IO;

  internal partial class MultipartFormat {
    /// <summary>
    /// These byte patterns are filled once by the static constructor at the end of the class and
    /// are shared by parsers, parts and BoundaryHelper.
    /// </summary>
    static byte[] fileMarker;
    static byte[] doubleDash;
    static string contentTypePrefix;
    static byte[] boundaryKey;
    static byte[] lineBreak;

    internal class MultipartParser {

      private byte[] buffer;
      private ArrayList parts;
      private byte[] boundary;
      private bool reserializeFiles;
      private ParseState state;
      private int codePage;
      private MultipartFormat.MultipartPart currentPart;
      private byte[] boundaryLine;
      private bool dumpFiles;
      private bool optimize;

      public byte[] ExportBytes(int inExpectedSize) {
        // With dumping on and no reserializing, temp-file bodies are written as a short marker and
        // path, so the expected size is dropped and the stream starts with zero capacity.
        if (this.dumpFiles && !this.reserializeFiles) inExpectedSize = 0;
        // The open part is closed first, so its temp file is rewound before WriteTo may copy it.
        this.CloseCurrentPart();
        MemoryStream ms=new MemoryStream(inExpectedSize);
        this.WriteTo(ms);
        ms.Close();
        return ms.ToArray();
      }

      /// <summary>
      /// Clears each part's header lines and in-memory chunks but keeps their temp files;
      /// FinalizeParts deletes those.
      /// </summary>
      public void CloseParts() {
        for (int xx=0; xx < this.parts.Count; xx++) {
          ((MultipartFormat.MultipartPart)this.parts[xx]).Reset();
        }
      }
      /// <summary>
      /// Decides whether a whole buffer can be taken as body data without a boundary search. It
      /// needs a boundary with at least five leading dashes and a buffer of at least ten bytes. It
      /// then samples every dashes-th byte from inStart+2 on; the step equals the dash count, so
      /// any run that long contains a sampled byte. Starting at +2 keeps the xx-1 and xx-2 reads in
      /// range. A false result just sends the buffer through the normal search.
      /// </summary>
      bool IsBodyOnly(byte[] inBoundary, byte[] inBuffer, int inStart) {
        int length = inBoundary.Length;
        int dashes;
        //count the leading dashes of the boundary
        for (dashes=0; dashes<length; dashes++) {
          if (inBoundary[dashes] != '-') break;
        }
        if (dashes < 5) {
          return false;
        }
        length = inBuffer.Length;
        //make sure data is at least \r\n--\r\n--\r\n
        if (length < 10) {
          return false;
        }
        //ignore data chunks that contain "-" or "--" at the beginning...
        // The samples reach the last byte, so a run of boundary dashes near the end is seen too.
        for (int xx=inStart+2; xx < length; ) {
          if (inBuffer[xx] != '-') {
            xx += dashes;
            continue;
          }
          if (xx+2 < length && inBuffer[xx+1] == '-' && inBuffer[xx+2] == '-') {
            //ends with boundary
            return false;
          }
          if (inBuffer[xx-1] == '-' && inBuffer[xx-2] == '-') {
            //starts with boundary
            return false;
          }
          xx += dashes;
        }
        // A buffer ending in "--", in newline plus "-", in CRLF, or in a lone CR could hold the
        // start of a boundary or line break split across calls, so it is rejected; the ten-byte
        // minimum keeps length-2 in range.
        if (inBuffer[length-1] == '-') {
          if (inBuffer[length-2] == '-') {
            return false;
          } else if (inBuffer[length-2] == '\n') {
            return false;
          }
        } else if (inBuffer[length-1] == '\n') {
          if (inBuffer[length-2] == '\r') {
            return false;
          }
        } else if (inBuffer[length-1] == '\r') {
          return false;
        }
        return true;
      }

      /// <summary>
      /// False both before the preamble yields a boundary and after the first boundary was not
      /// found (Idle); WriteTo then writes the raw buffer instead of rebuilt parts.
      /// </summary>
      public bool HasBoundary {
        get {
          return this.state != ParseState.Idle && this.state != ParseState.ReadPreamble;
        }
      }

      /// <summary>
      /// Creates a part and adds it to the list on first use. ReadBody sets currentPart to null
      /// after each boundary, so the next header line starts a new part.
      /// </summary>
      private MultipartFormat.MultipartPart CurrentPart {
        get {
          if (this.currentPart == null) {
            this.currentPart = new MultipartFormat.MultipartPart(this.dumpFiles, this.reserializeFiles);
            this.parts.Add(this.currentPart);
          }
          return this.currentPart;
        }
      }

      public string BoundaryText {
        get {
          return MultipartFormat.BoundaryHelper.GetBoundaryString(this.boundaryLine);
        }
      }

      /// <summary>
      /// New bytes are joined after whatever earlier calls left unconsumed; on the first call the
      /// caller's array itself becomes the buffer.
      /// </summary>
      void Append(byte[] inBuffer) {
        if (this.buffer == null) {
          this.buffer=inBuffer;
        } else {
          byte[] temp = new byte[(this.buffer.Length+inBuffer.Length)];
          this.buffer.CopyTo(temp, 0);
          inBuffer.CopyTo(temp, this.buffer.Length);
          this.buffer = temp;
        }
      }

      public MultipartParser(int inCodePage, bool inDumpFiles, bool inReserializeFiles, bool inOptimize) {
        this.codePage = inCodePage;
        this.dumpFiles = inDumpFiles;
        this.reserializeFiles = inReserializeFiles;

        this.optimize = inOptimize;
        this.parts = new ArrayList();
        this.boundaryLine=null;
        this.boundary=null;
        this.buffer=null;
        this.state=ParseState.ReadPreamble;
        this.currentPart=null;
      }

      public void FinalizeParts() {
        for (int xx=0; xx < this.parts.Count; xx++) {
          ((MultipartFormat.MultipartPart)this.parts[xx]).ReleaseFile();
        }
      }

      public void ReleaseParts() {
        this.CloseParts();
        this.FinalizeParts();
      }

      /// <summary>
      /// Each call parses as far as the joined buffer allows. Consume then drops everything before
      /// the stream position, so unparsed bytes carry over to the next call.
      /// </summary>
      public void ParseBuffer(byte[] inBuffer) {
        bool parsing=true;
        this.Append(inBuffer);
        long pos, nextlen;

        MacCodec stream= new MacCodec(new MemoryStream(this.buffer));

        // Fast path inside a body: a buffer that IsBodyOnly accepts is added as one chunk, and
        // moving to the end makes Consume drop all of it.
        if (this.optimize && this.state == ParseState.ReadBody && this.IsBodyOnly(this.boundary, this.buffer, 0)) {
          this.CurrentPart.AddChunk(this.buffer);
          stream.Position = stream.Length;
          parsing = false;
        }

        while (parsing) {
          switch (this.state) {
          case ParseState.Idle:
            // Idle has no way out. Position 0 makes Consume keep the whole buffer, so later
            // buffers keep accumulating and WriteTo writes them out raw.
            stream.Position = 0;
            parsing = false;
            break;
          case ParseState.ReadPreamble:
            this.boundaryLine=MultipartFormat.BoundaryHelper.ReadBoundaryLine(stream);
            this.boundary=MultipartFormat.BoundaryHelper.ReadBoundary(stream);
            // Both the boundary line and the search pattern must be found. Otherwise parsing stops
            // in ReadPreamble, the rewind keeps the buffer, and the next call retries with more
            // data.
            parsing = this.boundaryLine.Length>0 && this.boundary.Length>0;
            stream.Position = 0;//rewind
            if (parsing) {
              this.state=ParseState.FindBoundary;
            }
            break;
          case ParseState.FindBoundary:
            nextlen=stream.Find(this.boundary);
            // A negative result means the first boundary is not in the buffer; the parser then
            // drops into Idle rather than waiting for more data.
            this.state=nextlen<0 ? ParseState.Idle : ParseState.SkipLineBreak;
            break;
          case ParseState.SkipLineBreak:
            pos=stream.Position;
            nextlen=stream.Find(MultipartFormat.lineBreak);
            // Find returns a position below the start when the break is not found yet; parsing then
            // waits for more data.
            if (nextlen >= pos) {
              this.state=ParseState.ReadHeaders;
            } else {
              parsing = false;
              stream.Position = pos;//rewind
            }
            break;
          case ParseState.ReadHeaders:
            pos=stream.Position;
            nextlen=stream.Find(MultipartFormat.lineBreak);
            // A break found right at the start is the empty line that ends the headers.
            if (nextlen == pos) {
              this.state=ParseState.ReadBody;
            } else if (nextlen > pos) {
              // The header line without its CRLF is copied, then the position skips the two break
              // bytes.
              byte[] xx = new byte[nextlen-pos];
              stream.Position = pos;
              stream.Read(xx, 0, xx.Length);
              stream.Position += 2;
              // Each header line is stored raw and parsed for name, filename and content type; a
              // filename may open the temp file here.
              this.CurrentPart.AddAttribute(xx, this.codePage);
            } else {
              parsing = false;
              stream.Position = pos;//rewind
            }
            break;
          case ParseState.ReadBody:
            pos=stream.Position;
            nextlen=stream.Find(this.boundary);
            if (nextlen >= pos) {
              stream.Position = pos;
              // The two bytes before the boundary are the CRLF ending the body and are left out.
              // For example, with pos 100 and the boundary at 160, 58 bytes are added.
              nextlen -= pos+2;
              if (nextlen > 0) {
                this.CurrentPart.AddChunkFromStream(stream, nextlen);
              }
              this.CurrentPart.FlushFile();
              // In that example the position moves from 158 to 160 plus the boundary length, just
              // past the boundary, where SkipLineBreak looks for its line break.
              stream.Position += this.boundary.Length + 2;
              this.currentPart = null;
              this.state=ParseState.SkipLineBreak;
            } else {
              stream.Position = pos;
              // Without a boundary, all but the last boundary-length-plus-2 bytes are body. For
              // example, 1000 bytes from pos 0 with a 40-byte boundary add 958. The held-back
              // bytes may be a CRLF and boundary split across calls, so they stay buffered.
              nextlen = stream.Length-pos-this.boundary.Length-2;
              if (nextlen > 0) {
                this.CurrentPart.AddChunkFromStream(stream, nextlen);
              }
              parsing = false;
            }
            break;
          }
        }
        this.Consume((int)stream.Position);
      }


      /// <summary>
      /// Keeps only the bytes after inBytesUsed. When none are left, the buffer becomes null, which
      /// Append treats as empty.
      /// </summary>
      void Consume(int inBytesUsed) {
        byte[] buf = null;
        int left=this.buffer.Length - inBytesUsed;
        if (left > 0) {
          buf = new byte[left];
          Array.Copy(this.buffer, inBytesUsed, buf, 0, left);
        }
        this.buffer = buf;
      }

      public MultipartFormat.MultipartPart this[int inIndex] {
        get {
          return (MultipartFormat.MultipartPart)this.parts[inIndex];
        }
      }

      /// <summary>
      /// Returns the Data of the last part, which holds its filename bytes, or an empty array when
      /// there are no parts.
      /// </summary>
      public byte[] LastPartBytes {
        get {
          if (this.PartCount > 0) {
            return this[this.PartCount-1].Data;
          } else {
            return new byte[0];
          }
        }
      }

      /// <summary>
      /// Each part is preceded by the boundary line and CRLF, and a last boundary line followed by
      /// "--" and CRLF closes the body.
      /// </summary>
      public void WriteTo(Stream inStream) {
        if (this.HasBoundary) {
          for (int xx=0; xx < this.parts.Count; xx++) {
            inStream.Write(this.boundaryLine, 0, this.boundaryLine.Length);
            inStream.Write(MultipartFormat.lineBreak, 0, MultipartFormat.lineBreak.Length);
            var pt = (MultipartFormat.MultipartPart)this.parts[xx];
            pt.WriteTo(inStream);
          }
          inStream.Write(this.boundaryLine, 0, this.boundaryLine.Length);
          inStream.Write(MultipartFormat.doubleDash, 0, MultipartFormat.doubleDash.Length);
          inStream.Write(MultipartFormat.lineBreak, 0, MultipartFormat.lineBreak.Length);
        } else if (this.buffer != null) {
          inStream.Write(this.buffer, 0, this.buffer.Length);
        }
      }

      void CloseCurrentPart() {
        if (this.currentPart != null) {
          this.currentPart.FlushFile();
          this.currentPart = null;
        }
      }

      public int PartCount {
        get {
          return this.parts.Count;
        }
      }

      /// <summary>
      /// On collection, clears the parts and calls Delete on their temp files when the owner has
      /// not already released them.
      /// </summary>
      ~MultipartParser() {
        this.CloseParts();
        this.FinalizeParts();
      }

      public static string FormTypeName {
        get { return "WebSupergoo.Multipart.Form"; }
      }

      enum ParseState {
        Idle           =0,
        FindBoundary   =2,
        ReadHeaders    =4,
        ReadPreamble   =1,
        ReadBody       =5,
        SkipLineBreak  =3
      }
    }

    internal partial class MultipartPart {

      /// <summary>
      /// Body bytes held in memory until WritePending moves them to the temp file or WriteTo writes
      /// them out.
      /// </summary>
      System.Collections.ArrayList chunks;
      byte[] fileName;
      TempFile tempFile;
      System.Collections.ArrayList attributes;
      string name;
      long length;
      string contentType;
      bool dumpFiles;
      bool reserializeFiles;

      /// <summary>
      /// If a write throws, the exception is swallowed and the list is not cleared.
      /// </summary>
      void WritePending() {
        try {
          //copy precached data to the stream file.
          var cpStream = this.tempFile.Stream;
          for (int xx=0; xx<this.chunks.Count; xx++) {
            var bufx = (byte[])this.chunks[xx];
            cpStream.Write(bufx, 0, bufx.Length);
          }
          this.chunks.Clear();
        } catch {}
      }

      public void ReleaseFile() {
        this.attributes.Clear();
        if (this.tempFile != null) {
          this.tempFile.Delete();
        }
        this.tempFile = null;
      }

      public string Name {
        get {
          return this.name;
        }
      }

      /// <summary>
      /// The lowercased line is used only for matching and for the content type. Name and filename
      /// are read from the raw bytes; the name is decoded with the code page and the filename kept
      /// as bytes.
      /// </summary>
      void ParseAttribute(byte[] inData, int inCodePage) {
        var xx=new MacCodec(new MemoryStream(inData));
        string val=xx.ToString().ToLower();
        if (val.StartsWith("content-disposition:")) {
          this.name = FieldDecoder.Decode(ReadValue(xx, "name"), inCodePage);
          this.fileName = ReadValue(xx, "filename");
        } else if (val.StartsWith("content-type:")) {
          this.contentType = val.Substring(val.IndexOf(":")+1).Trim();
        }
      }

      /// <summary>
      /// Length counts every byte added, including chunks later dropped, and it is not reset. With
      /// dumping on but no temp file, once the total passes 1048576 every held chunk, and each
      /// later one, is cleared right after being added.
      /// </summary>
      public void AddChunk(byte[] inData) {
        this.length += inData.Length;
        this.chunks.Add(inData);
        if (this.tempFile != null) {
          this.WritePending();
        }
        if (this.dumpFiles && this.tempFile == null) {
          if (this.length > 1048576) {//this is a guess at what normal attribute data should look like, 1MB
            Log.Write("Large corrupt upload detected. Flushing data store.");
            this.chunks.Clear();
          }
        }
      }

      public byte[] Data {
        get {
          return this.fileName;
        }
      }

      /// <summary>
      /// Rewinding lets WriteTo copy the temp file from its start when reserializing.
      /// </summary>
      public void FlushFile() {
        if (this.tempFile != null) {
          this.tempFile.Rewind();
        }
      }

      /// <summary>
      /// CreateTempFile runs after each header line, so the temp file opens as soon as a filename
      /// has been parsed.
      /// </summary>
      public void AddAttribute(byte[] inAttribute, int inCodePage) {
        this.attributes.Add(inAttribute);
        this.ParseAttribute(inAttribute, inCodePage);
        this.CreateTempFile();
      }

      public TempFile TempFile {
        get {
          return this.tempFile;
        }
      }

      public void Reset() {
        this.attributes.Clear();
        this.chunks.Clear();
      }

      public void AddChunkFromStream(MacCodec inStream, long inLen) {
        if (inLen > 0) {
          byte[] buffer = new byte[inLen];
          inStream.Read(buffer, 0, (int)inLen);
          this.AddChunk(buffer);
        }
      }

      public MultipartPart(bool inDumpFiles, bool inReserializeFiles) {
        this.dumpFiles = inDumpFiles;
        this.reserializeFiles = inReserializeFiles;
        this.fileName = null;
        this.name=null;
        this.contentType=null;
        this.attributes = new System.Collections.ArrayList();
        this.chunks = new System.Collections.ArrayList();
        this.tempFile = null;
        this.length = 0;
      }

      public string ContentType {
        get {
          return this.contentType;
        }
      }

      /// <summary>
      /// A temp file is made only for parts with a filename. If it cannot be opened, dumping is
      /// switched off for this part, so its body stays in memory.
      /// </summary>
      void CreateTempFile() {
        if (this.dumpFiles && this.fileName != null && this.tempFile == null) {
          this.tempFile = new TempFile();
          if (!this.tempFile.IsOpen) {
            this.dumpFiles = false;
            this.tempFile = null;
            Log.Write("Unable to create temporary file. ");
          }
        }
      }

      /// <summary>
      /// Writes the stored header lines, each with CRLF, then a blank line and the body. The body
      /// is the held chunks if there are any; otherwise the temp file's contents when
      /// reserializing, or else the fileMarker text followed by the temp file path. Written chunks
      /// are set to null.
      /// </summary>
      public void WriteTo(Stream inStream) {
        int xx;
        byte[] buf;
        for (xx=0; xx < this.attributes.Count; xx++) {
          buf = (byte[])this.attributes[xx];
          inStream.Write(buf, 0, buf.Length);
          inStream.Write(MultipartFormat.lineBreak, 0, MultipartFormat.lineBreak.Length);
        }
        inStream.Write(MultipartFormat.lineBreak, 0, MultipartFormat.lineBreak.Length);

        if (this.chunks.Count > 0) {
          for (xx = 0; xx < this.chunks.Count; xx++) {
            buf = (byte[])this.chunks[xx];
            inStream.Write(buf, 0, buf.Length);
            this.chunks[xx] = null;//Dispose of the data block.  Don't wait for GC on this because the invoking object may clear out the containers before GC occurs.
          }
        } else if (this.tempFile != null) {
          if (this.reserializeFiles) {
            FileHelper.Copy(this.tempFile.Stream, inStream);
          } else {
            inStream.Write(MultipartFormat.fileMarker, 0, MultipartFormat.fileMarker.Length);
            buf = Encoding.ASCII.GetBytes(this.tempFile.FilePath);
            inStream.Write(buf, 0, buf.Length);
          }
        }
        inStream.Write(MultipartFormat.lineBreak, 0, MultipartFormat.lineBreak.Length);
      }

      /// <summary>
      /// True for any part whose disposition line gave a filename value.
      /// </summary>
      public bool HasData {
        get {
          return this.fileName != null;
        }
      }

      /// <summary>
      /// Looks for the value name, then "=", then a quote; when no quote is found it returns null.
      /// It reads from after the quote to the byte before the next quote-semicolon. For example,
      /// name="file1"; yields file1. When no quote-semicolon follows, it reads up to the byte
      /// before the last byte, which drops the closing quote of a line ending in filename="a.txt".
      /// </summary>
      byte[] ReadValue(MacCodec inStream, string inValueName) {
        byte[] val=Encoding.ASCII.GetBytes(inValueName);
        long start, end, cnt;
        byte[] data=null;

        start=inStream.Find(val);
        start=inStream.Find(Encoding.ASCII.GetBytes("="));
        start=inStream.Find(Encoding.ASCII.GetBytes("\""));
        if (start < 0) {
          return null;
        }
        end=inStream.Find(Encoding.ASCII.GetBytes("\";"));
        if (end < 0) {
          end=inStream.Length-1;
        }
        start++;
        end--;
        cnt=end-start+1;
        if (cnt < 0) {
          return null;
        }
        data=new byte[cnt];
        inStream.Position = start;
        inStream.Read(data, 0, (int)cnt);
        return data;
      }
    }

    internal partial class BoundaryHelper {

      /// <summary>
      /// Takes the boundary line from the first "--" to the next CRLF. If "boundary=" sits directly
      /// before that "--", two dashes are prefixed. For example, "boundary=--abc" followed by CRLF
      /// gives pos 9 and a length of 5+2, producing "----abc".
      /// </summary>
      public static byte[] ReadBoundaryLine(Stream inStream) {
        MacCodec stream=new MacCodec(inStream);
        byte[] boundary=new byte[0];
        long pos=0;
        long len=0;
        long adj=0;
        bool crlf=false;
        pos = stream.Find(MultipartFormat.doubleDash);
        if (pos < 0) {
          return boundary;
        }
        len = stream.Find(MultipartFormat.lineBreak);
        if (len < 0) {
          return boundary;
        }
        if (pos >= MultipartFormat.boundaryKey.Length) {
          stream.Position = pos-MultipartFormat.boundaryKey.Length;
          if (stream.Matches(MultipartFormat.boundaryKey)) {
            crlf = true;
          }
        }
        stream.Position = pos;
        adj=len-pos;
        if (crlf) {
          adj+=2;
        }
        boundary=new byte[adj];
        if (crlf) {
          MultipartFormat.doubleDash.CopyTo(boundary, 0);
          stream.Read(boundary, 2, (int)adj-2);
        } else {
          stream.Read(boundary, 0, (int)adj);
        }
        return boundary;
      }

      /// <summary>
      /// Builds the pattern searched for between parts: the boundary line cut to 32 bytes. If that
      /// is not found in the data, the two leading bytes are dropped; if the shortened pattern is
      /// not found either, an empty array is returned.
      /// </summary>
      public static byte[] ReadBoundary(Stream inStream) {
        MacCodec stream=new MacCodec(inStream);
        // The boundary line is read from the start, where ReadBoundaryLine finds it too.
        stream.Position = 0;
        byte[] boundary  = BoundaryHelper.ReadBoundaryLine(inStream);
        long pos;

        // A 40-byte line keeps bytes 0 to 31; ReadBody and IsBodyOnly then work with this shorter
        // pattern.
        if (boundary.Length > 32) {
          byte [] xx = new byte[32];
          System.Array.Copy(boundary, 0, xx, 0, 32);
          boundary = xx;
        }

        // Check that the boundary occurs in the data.
        stream.Position = 0;
        pos=stream.Find(boundary);
        if (pos < 0 && boundary.Length > 2) {
          byte[] buf = new byte[boundary.Length-2];
          Array.Copy(boundary, 2, buf, 0, boundary.Length-2);
          boundary = buf;
          stream.Position = 0;
          pos=stream.Find(boundary);
          if (pos < 0) {
            boundary = new byte[0];
          }
        }
        return boundary;
      }

      public static string GetBoundaryString(Stream inStream) {
        return GetBoundaryString(ReadBoundaryLine(inStream));
      }

      /// <summary>
      /// Drops the first two bytes and prefixes contentTypePrefix, so "--abc" gives
      /// "multipart/form-data; boundary=abc"; two bytes or fewer give an empty string.
      /// </summary>
      public static string GetBoundaryString(byte[] inBoundary) {
        if (inBoundary != null && inBoundary.Length > 2) {
          byte[] buf = new byte[inBoundary.Length-2];
          Array.Copy(inBoundary, 2, buf, 0, inBoundary.Length-2);
          inBoundary = buf;
          return MultipartFormat.contentTypePrefix+System.Text.Encoding.ASCII.GetString(inBoundary);
        } else {
          return "";
        }
      }
    }

    /// <summary>
    /// Runs before any of these fields is first read, including reads from the nested classes.
    /// </summary>
    static MultipartFormat() {
      lineBreak = Encoding.ASCII.GetBytes("\r\n");
      doubleDash = Encoding.ASCII.GetBytes("--");
      fileMarker = Encoding.ASCII.GetBytes("Uploaded File At:");
      boundaryKey = Encoding.ASCII.GetBytes("boundary=");
      contentTypePrefix = "multipart/form-data; boundary=";
    }
  }
}
