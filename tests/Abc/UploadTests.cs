/*
 * Posts a three-part multipart body through a custom worker request. It checks that Upload lists
 * only the two file parts and spools their contents to temporary files. It also checks that
 * Dispose deletes those files.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Hosting;
using WebSupergoo.ABCUpload5;
using Xunit;

namespace Tests.Abc {
    public class UploadTests {
        /// <summary>A POST of a multipart body to a page of a site at the test folder.</summary>
        class PostRequest : SimpleWorkerRequest {
            readonly byte[] body;
            readonly string contentType;

            public PostRequest(byte[] body, string contentType) : base("Default.aspx", "", new StringWriter()) {
                this.body = body;
                this.contentType = contentType;
            }

            public override string GetHttpVerbName() { return "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int GetTotalEntityBodyLength() { return body.Length; }
            public override string GetKnownRequestHeader(int index) {
                if (index == HeaderContentType) return contentType;
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }

        [Fact]
        public void UploadListsTheFilesOfTheRequestUntilDisposed() {
            // Roots the application at the test folder with a virtual path of "/", set before the
            // context is built.
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            const string boundary = "----upload7d2a";
            byte[] body = Encoding.ASCII.GetBytes(
                "--" + boundary + "\r\nContent-Disposition: form-data; name=\"title\"\r\n\r\nSummer\r\n"
                + "--" + boundary + "\r\nContent-Disposition: form-data; name=\"a\"; filename=\"a.txt\"\r\nContent-Type: text/plain\r\n\r\nfirst\r\n"
                + "--" + boundary + "\r\nContent-Disposition: form-data; name=\"b\"; filename=\"b.txt\"\r\nContent-Type: text/plain\r\n\r\nsecond\r\n"
                + "--" + boundary + "--\r\n");
            // The content type carries the boundary without the leading dashes, since each
            // delimiter in the body adds them.
            HttpContext.Current = new HttpContext(new PostRequest(body, "multipart/form-data; boundary=" + boundary));

            Upload upload = new Upload();
            // The title field is not counted among the files.
            Assert.Equal(2, upload.Files.Count);
            string[] temps = new string[2];
            int i = 0;
            // Files come in body order, so the first temporary file holds "first".
            foreach (MultipartFormat.MultipartPart part in upload.Files) {
                temps[i] = part.TempFile.FilePath;
                Assert.Equal(i == 0 ? "first" : "second", File.ReadAllText(temps[i++]));
            }
            // Dispose removes the temporary file of each file part.
            upload.Dispose();
            Assert.False(File.Exists(temps[0]) || File.Exists(temps[1]));
        }
    }
}
