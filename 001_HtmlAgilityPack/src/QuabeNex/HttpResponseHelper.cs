/*
 * Works out which text encoding an HTTP response body uses. It tries the Content-Encoding header
 * first, then the charset parameter of Content-Type, and only then the HTML markup itself. That
 * last step alone reads the body: it copies the whole response stream into a MemoryStream, closes
 * the network stream and lets HtmlAgilityPack inspect the copy. The copy is returned through an
 * out parameter so the caller can still read the body afterwards. Every step also writes what it
 * found to debug output.
 */
using System;
using System.IO;
using System.Text;

using System.Net;
using System.Collections.Specialized;

namespace QuabeNex
{
    public class HttpResponseHelper
    {
        /// <summary>
        /// strmMem stays null unless the markup fallback ran. When it is set, it holds the entire
        /// body at position 0 and the response stream is already closed, so the caller must read
        /// the body from it rather than from resp. Returns null when no step yields an encoding.
        /// </summary>
        public static System.Text.Encoding DetectEncoding(System.Net.HttpWebResponse resp, out System.IO.MemoryStream strmMem)
        {
            strmMem = null;

            System.Diagnostics.Debug.WriteLine("The encoding method used is: " + resp.ContentEncoding);
            System.Diagnostics.Debug.WriteLine("The character set used is :" + resp.CharacterSet);

            // A name that Encoding.GetEncoding does not recognise, such as a compression token
            // like gzip, gives null here and lets the next source be tried.
            System.Text.Encoding EncodeTry = GetEncoding(resp.ContentEncoding, "ContentEncoding");
            if (EncodeTry == null)
                EncodeTry = GetEncoding(GetCharsetFromContentType(resp), "CharsetFromContentType");

            //If still nothing found go with what the HTML checker thinks

            if (EncodeTry == null)
            {
                // The headers are dumped only when neither header-based lookup produced an
                // encoding.
                System.Diagnostics.Debug.WriteLine(NameValueCollectionAsString(resp.Headers, "response.Headers"));
                EncodeTry = GetEncodingFromMeta(resp, out strmMem);
            }

            PrintEncoding(EncodeTry);

            if (strmMem != null)
                strmMem.Seek(0, System.IO.SeekOrigin.Begin);
            return EncodeTry;
        }

        private static System.Text.Encoding GetEncodingFromMeta(System.Net.WebResponse resp, out System.IO.MemoryStream strmMem)
        {
            System.IO.Stream rs = resp.GetResponseStream();
            strmMem = StreamCloneToMemory(rs);
            rs.Close();
            HtmlAgilityPack.HtmlDocument htmlDoc = new HtmlAgilityPack.HtmlDocument();
            // The buffered stream is passed in as it stands; DetectEncoding in this class
            // rewinds it again before returning, so the reader's position here does not matter to
            // the caller.
            return htmlDoc.DetectEncoding(strmMem);
        }

        /// <summary>
        /// Returns null for a null or empty name, and also when Encoding.GetEncoding throws; the
        /// exception is logged and then swallowed.
        /// </summary>
        private static System.Text.Encoding GetEncoding(string encodingName, string SourceFieldName)
        {
            System.Text.Encoding EncodeTry = null;

            if (!IsNullOrEmpty(encodingName))
            {
                try
                {
                    EncodeTry = System.Text.Encoding.GetEncoding(encodingName);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Exception: GetEncoding: " + SourceFieldName +
                        " = " + encodingName + System.Environment.NewLine + ex.ToString());
                }

            }

            return EncodeTry;
        }

        /// <summary>
        /// Writes all five encoding names on a single debug line, or a marker line when no encoding
        /// was found.
        /// </summary>
        private static void PrintEncoding(System.Text.Encoding enc)
        {
            if (enc != null)
            {
                System.Diagnostics.Debug.Write(" EncodingName=" + enc.EncodingName);
                System.Diagnostics.Debug.Write(" WebName =" + enc.WebName);
                System.Diagnostics.Debug.Write(" BodyName=" + enc.BodyName);
                System.Diagnostics.Debug.Write(" CodePage =" + enc.CodePage);
                System.Diagnostics.Debug.WriteLine(" HeaderName=" + enc.HeaderName);
            }
            else
                System.Diagnostics.Debug.WriteLine(" Encoding is null");
        }

        private static string GetCharsetFromContentType(HttpWebResponse resp)
        {
            string charSet = null;
            string ContentTypeString = resp.ContentType;

            System.Diagnostics.Debug.WriteLine("Content-Type= " + ContentTypeString);

            if (ContentTypeString != null)
            {
                // The match is case-sensitive and keeps the rest of the string. For "text/html;
                // charset=utf-8" the match is at index 11, and Substring(19) yields "utf-8".
                int intPosition = ContentTypeString.IndexOf("charset=");
                if (intPosition != -1)
                {
                    charSet = ContentTypeString.Substring(intPosition + 8);
                    System.Diagnostics.Debug.WriteLine("Content-Type: charset=" + charSet);
                }
            }
            return charSet;
        }

        private static System.IO.MemoryStream StreamCloneToMemory(System.IO.Stream rs)
        {
            MemoryStream strmMem = new MemoryStream();
            byte[] buffer = new byte[1024];
            // Copies the stream in chunks of up to 1024 bytes until Read returns 0 at end of
            // stream.
            for (int bytesRead = rs.Read(buffer, 0, buffer.Length);
                 bytesRead > 0;
                 bytesRead = rs.Read(buffer, 0, buffer.Length))
            {
                strmMem.Write(buffer, 0, bytesRead);
            }
            strmMem.Seek(0, System.IO.SeekOrigin.Begin); //Set back to begining
            return strmMem;
        }
        /// <summary>
        /// Each key is written as "Key: k", and its first value follows on the same line. Every
        /// value is written as " Value i: v" followed by a newline. The comment heading line is
        /// left out when sComment is empty.
        /// </summary>
        public static string NameValueCollectionAsString(NameValueCollection coll, string sComment)
        {
            string Result = "";
            if (sComment.Length > 0)
            {
                Result = Result + sComment + System.Environment.NewLine;
            }
            foreach (string key in coll.AllKeys)
            {
                Result = Result + "Key: " + key;
                string[] values = coll.GetValues(key);
                for (int i = 0; i < values.Length; i++)
                {
                    Result = Result + " Value " + i + ": " + values[i] + System.Environment.NewLine;
                }
            }
            return Result;
        }
        /// <summary>
        /// A string made only of whitespace counts as not empty.
        /// </summary>
        public static bool IsNullOrEmpty(string oItemValue)
        {
            return oItemValue == null || oItemValue.Length == 0;
        }
    
    }
}
