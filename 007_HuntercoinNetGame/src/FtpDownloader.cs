using System;
using System.IO;
using System.Net;

internal sealed class FtpDownloader
    {
    public static void DownloadFile(Uri source, String destination)
        {
        FileInfo file = new FileInfo(destination); FileStream output; FtpWebRequest request = (FtpWebRequest)WebRequest.Create(source); request.Method = WebRequestMethods.Ftp.DownloadFile;

        /* If the file at the download destination exists, resume after its current length.*/
        if (file.Exists)
            request.ContentOffset = file.Length;
        // Appending keeps the bytes already on disk, so the server's data continues right after
        // them.
        output = file.Exists ? new FileStream(destination, FileMode.Append, FileAccess.Write) : new FileStream(destination, FileMode.Create, FileAccess.Write);

        // Closing the output flushes what was written; the streams and the response are closed
        // when a request, read or write throws as well.
        using (output)
        using (WebResponse response = request.GetResponse()) /* Now that we know where the download location is, let's get to the resource.*/
        using (Stream input = response.GetResponseStream())
            {
            Byte[] buffer = new Byte[1024];
            // A read of zero bytes marks the end of the stream; each pass copies at most 1024 bytes.
            Int32 bytesRead = input.Read(buffer, 0, 1024);

            while (bytesRead != 0)
                {
                output.Write(buffer, 0, bytesRead);
                bytesRead = input.Read(buffer, 0, 1024);
                }
            }
        }
    }
