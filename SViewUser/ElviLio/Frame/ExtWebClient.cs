/*
 * WebClient variant that turns a download into a form POST when PostParam holds values.
 * GetWebRequest URL-encodes each key and value, joins the pairs with &, and writes them as the
 * request body before returning the request. With no parameters, or with a request that is not
 * HTTP, the request goes out unchanged.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace ElviLio.Frame
{
    internal class ExtWebClient : WebClient
    {
        public NameValueCollection PostParam { get; set; }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest req = base.GetWebRequest(address);
            HttpWebRequest request = req as HttpWebRequest;
            if (request != null)
            {
                if (PostParam != null && PostParam.Count > 0)
                {
                    StringBuilder sb = new StringBuilder();
                    request.Method = "POST";
                    for (int i = 0; i < PostParam.Count; i++)
                    {
                        sb.AppendFormat("{0}={1}", Uri.EscapeDataString(PostParam.GetKey(i)), Uri.EscapeDataString(PostParam.Get(i)));
                        if (i < PostParam.Count - 1)
                        {
                            sb.Append("&");
                        }
                    }

                    // Escaped text is plain ASCII, so the byte length equals the character count;
                    // ContentLength has to be set before the request stream is opened.
                    byte[] postBytes = Encoding.ASCII.GetBytes(sb.ToString());
                    request.ContentLength = postBytes.Length;
                    request.ContentType = @"application/x-www-form-urlencoded";
                    Stream requestStream = request.GetRequestStream();
                    requestStream.Write(postBytes, 0, postBytes.Length);
                    requestStream.Close();
                    requestStream.Dispose();
                }
            }
            return req;
        }
    }
}
