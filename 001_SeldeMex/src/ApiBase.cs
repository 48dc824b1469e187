/*
 * Sends JSON POST calls to a service and turns the HTTP status into an integer result code.
 * Subclasses supply the request body through GetJsonInput and handle the four accepted success
 * codes through the On... hooks. Execute builds the URL with GetAppServiceRootUrl and
 * NeedsAppService. On failure it may re-login through ReLogin, fall back to the default root, or
 * close the host's connection group and try once more. Result and ResultCode are instance fields
 * that each call overwrites. Static helpers download a file or a string, fetch update text and
 * upload a block blob, each retrying once after resetting the connection group; Unify joins array
 * elements by index.
 */
using Android.Content;
using Android.OS;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Windows.Data.Json;

namespace SeldeMex
{
    public class ApiBase
    {
        /// <summary>
        /// Relative path appended straight after the root URL in Execute. It is also compared with
        /// "Account/Register" to choose headers and to block re-login, and it is looked up in the
        /// exclusion list by NeedsAppService.
        /// </summary>
        protected string ApiName;
        /// <summary>
        /// Parsed response body, set only for statuses 200, 273, 274 and 278 before the matching
        /// hook runs, so overrides can read it. On other outcomes it keeps the value from an
        /// earlier call.
        /// </summary>
        public JsonValue Result;
        /// <summary>
        /// Value returned by Execute. Besides HTTP statuses it carries codes made up here: 0 for
        /// unexpected exceptions, 495 for network failure after the retry, 498 when a hook throws
        /// and 499 for a cancelled request.
        /// </summary>
        public int ResultCode;
        /// <summary>
        /// Blocks nested re-login. It is true while the call is repeated after a successful
        /// ReLogin, and it is set on the ApiRelogin instance so that a 401 from the re-login itself
        /// takes the plain 401 branch.
        /// </summary>
        private bool flagRelogin;
        private Instance InstApp;

        public string Method = "POST";

        public ApiBase(Instance inst)
        {
            InstApp = inst;
        }

        /// <summary>
        /// Execute stringifies whatever this returns and sends it as the UTF-8 body. The base
        /// object holds only the platform entry, so overrides build on it.
        /// </summary>
        public virtual JsonObject GetJsonInput()
        {
            JsonObject jo = new JsonObject();
            jo.Add("platform", JsonValue.CreateStringValue("Android"));
            return jo;
        }

        /// <summary>
        /// Each hook returns its own status by default, and its return value becomes ResultCode. An
        /// exception thrown by an override is caught in Execute and turns into 498.
        /// </summary>
        public virtual int On200Ok(DAL dal)
        {
            return 200;
        }

        public virtual int On273NoContent(DAL dal)
        {
            return 273;
        }

        public virtual int On274Conflict(DAL dal)
        {
            return 274;
        }

        public virtual int On278LimitReached(DAL dal)
        {
            return 278;
        }

        public async Task<int> ExecuteAsync(ControlledWebRequest cwr, DAL dal = null)
        {
            // Runs the blocking Execute on a thread-pool thread with the default retry and a 45
            // second timeout.
            return await Task.Run(() => Execute(cwr, dal));
        }

        /// <summary>
        /// Runs the call on the UI's web request.
        /// </summary>
        public Task<int> ExecuteAsync()
        {
            return ExecuteAsync(InstApp.WebRequestUI);
        }

        private string GetAppServiceRootUrl()
        {
            if (NeedsAppService(ApiName) && !string.IsNullOrEmpty(InstApp.AppServiceRootUrl))
            {
                return InstApp.AppServiceRootUrl;
            }
            return System.Environment.GetEnvironmentVariable("GB_APPSERVICE_ROOT") ?? "https://appservice.example/";
        }

        /// <summary>
        /// Returns false for user types 0 and 3 and when there is no exclusion list. Otherwise the
        /// name is excluded only if the list holds it wrapped in "(" on both sides, compared
        /// case-insensitively. For the list "(Foo(Bar(", both "Foo" and "bar" give false, while
        /// "Baz" gives true.
        /// </summary>
        private bool NeedsAppService(string apiName)
        {
            if (InstApp.LoggedInUserType == 0 || InstApp.LoggedInUserType == 3)
            {
                return false;
            }
            if (string.IsNullOrEmpty(InstApp.ExcludedServiceIDs))
            {
                return false;
            }
            return InstApp.ExcludedServiceIDs.IndexOf("(" + apiName + "(", StringComparison.OrdinalIgnoreCase) == -1;
        }

        /// <summary>
        /// resetConnectionOnError allows one retry with a fresh connection group, and the retry
        /// passes false so it cannot recurse again. reqTimeoutInSec sets only the connect/response
        /// Timeout; the read/write timeout stays at 60 seconds.
        /// </summary>
        public int Execute(ControlledWebRequest cwr, DAL dal = null, bool resetConnectionOnError = true, int reqTimeoutInSec = 45)
        {
            if (dal == null)
            {
                // Without a caller-supplied DAL, one is opened for the logged-in user on the
                // shared DbLock. The hooks and ReLogin receive this same instance.
                dal = new DAL(InstApp.LoggedInUserId, InstApp.DbLock);
            }

            Uri uri = null;
            string servicePointName = string.Empty;

            try
            {
                uri = new Uri(GetAppServiceRootUrl() + ApiName);
                servicePointName = uri.Host;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(uri);
                // Handing the live request to cwr lets its holder reach it. An aborted request
                // raises WebExceptionStatus.RequestCanceled, which is mapped to 499 below.
                if (cwr != null)
                {
                    cwr.WebReq = req;
                }

                // Grouping connections by host name gives CloseConnectionGroup a name to drop when
                // a request fails.
                req.ConnectionGroupName = servicePointName;
                req.Method = "POST";

                req.Headers.Clear();

                req.ContentType = "application/json";
                req.Headers.Add("gb-nonce", InstApp.ID);
                // Register always identifies itself with gb-cuid from Global.GetRequestParameters.
                // Other calls send gb-cuid until InstApp.Token is set, and from then on send the
                // token as gb-bkcuid.
                if (ApiName != "Account/Register")
                {
                    if (string.IsNullOrEmpty(InstApp.Token))
                    {
                        req.Headers.Add("gb-cuid", Global.GetRequestParameters());
                    }
                    else
                    {
                        req.Headers.Add("gb-bkcuid", InstApp.Token);
                    }
                }
                else
                {
                    req.Headers.Add("gb-cuid", Global.GetRequestParameters());
                }
                req.Headers.Add("gb-api-version", "2.0");
                req.Headers.Add("pelnonor-id", "2.0");

                // Keep-alive with no proxy, no 100-continue handshake, Nagle disabled and at most
                // 5 connections per host. The timeout is 45 seconds on a first call and 15 on the
                // connection-reset retry.
                req.KeepAlive = true;
                req.Proxy = null;
                req.ServicePoint.Expect100Continue = false;
                req.ServicePoint.UseNagleAlgorithm = false;
                req.ServicePoint.ConnectionLimit = 5;
                req.ReadWriteTimeout = 60 * 1 * 1000;
                req.Timeout = reqTimeoutInSec * 1000;

                string sjson = GetJsonInput().Stringify();
                var data = Encoding.UTF8.GetBytes(sjson);
                // ContentLength must equal the bytes written below and must be set before
                // GetRequestStream is opened.
                req.ContentLength = data.Length;

                // The body goes out in chunks of at most 1020 bytes, each flushed. For example,
                // 2500 bytes are written as 1020, 1020 and 460. An empty body runs the loop once
                // with n = 0 and writes nothing.
                int z = data.Length;
                using (Stream stream = req.GetRequestStream())
                {
                    int i = 0, n = 0;
                    do
                    {
                        if (z - i >= 1020) n = 1020;
                        else n = z - i;
                        stream.Write(data, i, n);
                        stream.Flush();
                        i += n;
                    } while (i < z);
                }

                // GetResponse raises error statuses as WebException. The default branch therefore
                // sees only statuses that arrive normally but are not one of the four handled
                // codes, and it stores them without reading the body.
                using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                {
                    switch ((int)resp.StatusCode)
                    {
                        case 200:
                        case 273:
                        case 274:
                        case 278:
                            string content = string.Empty;
                            using (Stream stream = resp.GetResponseStream())
                            {
                                if (stream != null)
                                {
                                    using (StreamReader sr = new StreamReader(stream))
                                    {
                                        content = sr.ReadToEnd();
                                    }
                                }
                            }
                            // An empty body, or "true" in any letter case, becomes an empty JSON
                            // object. Any other body must be valid JSON; a parse failure escapes
                            // to the outer catch and yields 0, not 498.
                            Result = content.ToLower() == "true" || string.IsNullOrEmpty(content) ? JsonValue.Parse("{}") : JsonValue.Parse(content);
                            try
                            {
                                switch ((int)resp.StatusCode)
                                {
                                    case 200:
                                        ResultCode = On200Ok(dal);
                                        break;
                                    case 273:
                                        ResultCode = On273NoContent(dal);
                                        break;
                                    case 274:
                                        ResultCode = On274Conflict(dal);
                                        break;
                                    case 278:
                                        ResultCode = On278LimitReached(dal);
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                ResultCode = 498;
                            }
                            break;
                        default:
                            ResultCode = (int)resp.StatusCode;
                            break;
                    }
                }
            }
            catch (WebException wee)
            {
                // The first 401 on any call other than Register triggers ReLogin. After a 200 the
                // call is repeated once with flagRelogin set, so a second 401 takes the next
                // branch. The repeat's outcome reaches the caller through the ResultCode field,
                // not through its discarded return value.
                if (wee.Response != null && (int)(wee.Response as HttpWebResponse).StatusCode == 401 && !flagRelogin && ApiName != "Account/Register")
                {
                    int relogResult = ReLogin(cwr, dal);
                    if (relogResult == 200)
                    {
                        flagRelogin = true;
                        Execute(cwr, dal);
                        flagRelogin = false;
                    }
                    else if (relogResult == 273 || relogResult == 271 || relogResult == 272 || relogResult == 275)
                    {
                        // Relogin results 273, 271, 272 and 275 end with 401 and send the app
                        // service the command read from string table entry 3156. Result 280 sends
                        // the same command but does not set ResultCode here. Other relogin results
                        // do nothing more.
                        ResultCode = 401;
                        Intent ie = new Intent(Android.App.Application.Context, InstApp.TypeAppService);
                        ie.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(3156));
                        InstApp.InitService(ie);
                    }
                    else if (relogResult == 280)
                    {
                        Intent ie = new Intent(Android.App.Application.Context, InstApp.TypeAppService);
                        ie.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(3156));
                        InstApp.InitService(ie);
                    }
                }
                else if (wee.Response != null && (int)(wee.Response as HttpWebResponse).StatusCode == 401)
                {
                    // A 401 when re-login is not allowed (during the repeat, for Register, or on
                    // the ApiRelogin call itself) also becomes 401 and sends the same command.
                    ResultCode = 401;
                    Intent ie = new Intent(Android.App.Application.Context, InstApp.TypeAppService);
                    ie.PutExtra(StarterService.ServiceCmdKey, StringTable.Get(3156));
                    InstApp.InitService(ie);
                }
                else if (wee.Response != null && (int)(wee.Response as HttpWebResponse).StatusCode == 404 && NeedsAppService(ApiName) && !string.IsNullOrEmpty(InstApp.AppServiceRootUrl))
                {
                    // A 404 while using the instance's app-service root clears that root on
                    // InstApp, so this retry and every later call use the default root. Because
                    // the root is now empty, this branch cannot recur on the retry.
                    InstApp.AppServiceRootUrl = "";
                    Execute(cwr, dal, true, 45);
                }
                else if (wee.Status == WebExceptionStatus.RequestCanceled)
                {
                    ResultCode = 499;
                }
                else if (wee.Response != null && (int)(wee.Response as HttpWebResponse).StatusCode == 500)
                {
                    // A 500 is reported as-is without resetting the connection or retrying.
                    ResultCode = 500;
                }
                else
                {
                    // Timeouts, connection errors and statuses not handled above get one retry
                    // after closing the host's connection group, with a 15 second timeout and no
                    // further reset. A 404 from the default root, or a failure on the retry, falls
                    // through to 495.
                    if (resetConnectionOnError)
                    {
                        if (wee.Response == null || (int)(wee.Response as HttpWebResponse).StatusCode != 404)
                        {
                            try
                            {
                                ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                                if (servicePoint != null)
                                {
                                    servicePoint.CloseConnectionGroup(servicePointName);
                                }
                            }
                            catch (Exception)
                            {
                            }
                            return Execute(cwr, dal, false, 15);
                        }
                    }
                    ResultCode = 495;
                }
            }
            catch 
            {
                // Catches everything else, such as a malformed URL, unparseable JSON or a stream
                // error, and reports 0.
                ResultCode = 0;
            }
            return ResultCode; 
        }

        public int ReLogin(ControlledWebRequest cwr, DAL dal)
        {
            string userId = "";
            string password = "";

            // Global.GetReloginUser fills both strings through ref; the values are passed on
            // unchecked.
            Global.GetReloginUser(ref userId, ref password);

            ApiRelogin rli = new ApiRelogin(InstApp);
            // The re-login itself is never renewed by a further re-login.
            rli.flagRelogin = true;
            rli.userId = userId;
            rli.password = password;
            rli.av = 22;
            rli.token = Global.GetNotificationToken();

            // Runs synchronously on the same cwr and DAL as the failing call. The returned code is
            // matched against 200, 271 to 275 and 280 in Execute.
            return rli.Execute(cwr, dal);
        }

        public async static Task<HttpStatusCode> DownloadFileAsync(string url, string filePath, string postId, string boardId, UploadProgressMessageHandler progressHandler, ControlledWebRequest cwr)
        {
            // Runs DownloadFile on a thread-pool thread with the retry enabled and no checksum
            // check.
            return await Task.Run(() => DownloadFile(url, filePath, postId, boardId, progressHandler, cwr));
        }

        public static HttpStatusCode DownloadFile(string url, string filePath, string postId, string boardId, UploadProgressMessageHandler progressHandler, ControlledWebRequest cwr, bool resetConnectionOnError = true, string fileChksm = "")
        {
            // A missing target folder is created and passed to
            // FileSystem.PreventFolderFromAppearingInGallery before anything is downloaded.
            if (!Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                FileSystem.PreventFolderFromAppearingInGallery(Path.GetDirectoryName(filePath));
            }

            Uri uri = null;
            string servicePointName = string.Empty;

            // Conflict is the fallback result for unexpected exceptions and for web errors that
            // are neither retried nor a 404.
            HttpStatusCode ret = HttpStatusCode.Conflict;
            // Data is written to a ".tmp" sibling and moved over filePath only after the length
            // and checksum checks pass, so the target is replaced only by a complete file.
            string tempFilePath = filePath + ".tmp";
            try
            {
                uri = new Uri(url);
                servicePointName = uri.Host;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                if (cwr != null)
                {
                    cwr.WebReq = req;
                }
                if (req != null)
                {
                    req.ConnectionGroupName = servicePointName;
                    req.Headers.Add("gb-api-version", "2.0");
                    req.Headers.Add("pelnonor-id", "2.0");
                    req.KeepAlive = true;
                    req.Proxy = null;
                    req.ReadWriteTimeout = 60000;
                    req.Timeout = 60000;
                    req.ServicePoint.ConnectionLimit = 5;

                    using (WebResponse resp = req.GetResponse())
                    {
                        if (resp != null)
                        {
                            long contentLength = resp.ContentLength;
                            using (Stream stream = resp.GetResponseStream())
                            {
                                if (stream.CanTimeout) stream.ReadTimeout = 20000;
                                using (FileStream fileStream = System.IO.File.Create(tempFilePath))
                                {
                                    // Reads in 4096-byte blocks (32 * 128).
                                    byte[] buffer = new byte[32 * 128];
                                    int bytesRead = 0;
                                    int totalBytes = 0;
                                    int progressPercentage = 0;
                                    // Starting the clock 5 seconds back makes the first block
                                    // report progress at once. After that, reports come at most
                                    // once per second.
                                    DateTime lastProgressMessage = DateTime.Now.AddSeconds(-5);
                                    do
                                    {
                                        bytesRead = stream.Read(buffer, 0, buffer.Length);
                                        fileStream.Write(buffer, 0, bytesRead);
                                        totalBytes += bytesRead;
                                        if (progressHandler != null && contentLength > 0)
                                        {
                                            DateTime currProgressMessage = DateTime.Now;
                                            if (currProgressMessage.Subtract(lastProgressMessage).TotalSeconds >= 1)
                                            {
                                                // Uses long arithmetic so large byte counts do not
                                                // overflow before the division. For example, 2048 of
                                                // 8192 bytes gives 25. Because of throttling, a
                                                // final 100 is not guaranteed.
                                                progressPercentage = (int)((100L * totalBytes) / (long)contentLength);
                                                progressHandler(postId, boardId, progressPercentage);
                                                lastProgressMessage = currProgressMessage;
                                            }
                                        }
                                    }
                                    while (bytesRead > 0);
                                    fileStream.Flush();
                                    fileStream.Close();
                                    // When the response carries no Content-Length, ContentLength
                                    // is -1, so this check treats the download as incomplete and
                                    // returns Conflict.
                                    if (totalBytes != contentLength)
                                    {
                                        System.IO.File.Delete(tempFilePath);
                                        return HttpStatusCode.Conflict;
                                    }
                                }
                                if (!string.IsNullOrEmpty(fileChksm))
                                {
                                    // The checksum is compared as an exact string, so fileChksm
                                    // must use the same format that
                                    // FileSyncService.GetFileChecksum produces.
                                    if (FileSyncService.GetFileChecksum(tempFilePath) != fileChksm)
                                    {
                                        System.IO.File.Delete(tempFilePath);
                                        return HttpStatusCode.RequestedRangeNotSatisfiable;
                                    }
                                }
                                // File.Move does not overwrite, so any existing target is deleted
                                // first.
                                if (System.IO.File.Exists(filePath))
                                {
                                    System.IO.File.Delete(filePath);
                                }
                                System.IO.File.Move(tempFilePath, filePath);
                            }
                        }
                        if (((HttpWebResponse)resp).StatusCode != HttpStatusCode.OK)
                        {
                            // A non-OK success status deletes the file that was just moved into
                            // place but still returns that status to the caller.
                            System.IO.File.Delete(filePath);
                        }
                        return ((HttpWebResponse)resp).StatusCode;
                    }
                }
            }
            catch (WebException we)
            {
                // Every web failure deletes the file at filePath, including one kept from an
                // earlier download. File.Delete does nothing when no such file exists.
                System.IO.File.Delete(filePath);
                if (we.Response != null)
                {
                    HttpWebResponse webResponse = (we.Response as HttpWebResponse);
                    // Statuses other than 404, 401, 500 and 403 get one retry after the host's
                    // connection group is closed. Of the excluded statuses, only 404 is reported
                    // as NotFound; the rest return Conflict.
                    if (resetConnectionOnError && webResponse.StatusCode != HttpStatusCode.NotFound && webResponse.StatusCode != HttpStatusCode.Unauthorized && webResponse.StatusCode != HttpStatusCode.InternalServerError && webResponse.StatusCode != HttpStatusCode.Forbidden)
                    {
                        try
                        {
                            ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                            if (servicePoint != null)
                            {
                                servicePoint.CloseConnectionGroup(servicePointName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return DownloadFile(url, filePath, postId, boardId, progressHandler, cwr, false, fileChksm);
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        ret = HttpStatusCode.NotFound;
                    }
                }
                else if (resetConnectionOnError)
                {
                    try
                    {
                        ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                        if (servicePoint != null)
                        {
                            servicePoint.CloseConnectionGroup(servicePointName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return DownloadFile(url, filePath, postId, boardId, progressHandler, cwr, false, fileChksm);
                }
            }
            catch (Exception)
            {
                System.IO.File.Delete(filePath);
            }
            return ret;
        }

        /// <summary>
        /// Issues a GET, because the method is left at its default, and on success stores the whole
        /// body in content. On failure content keeps its incoming value, and the result is NotFound
        /// for 404 or Conflict otherwise, after at most one reset-and-retry.
        /// </summary>
        public static HttpStatusCode DownloadString(string url, ref string content, ControlledWebRequest cwr, bool resetConnectionOnError = true)
        {
            HttpStatusCode ret = HttpStatusCode.Conflict;
            Uri uri = null;
            string servicePointName = string.Empty;

            try
            {
                uri = new Uri(url);
                servicePointName = uri.Host;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                if (cwr != null)
                {
                    cwr.WebReq = req;
                }
                if (req != null)
                {
                    req.ConnectionGroupName = servicePointName;
                    req.Headers.Add("gb-api-version", "2.0");
                    req.Headers.Add("pelnonor-id", "2.0");
                    req.KeepAlive = true;
                    req.Proxy = null;
                    req.ReadWriteTimeout = 60000;
                    req.Timeout = 60000;
                    req.ServicePoint.ConnectionLimit = 5;

                    using (WebResponse resp = req.GetResponse())
                    {
                        if (resp != null)
                        {
                            using (Stream stream = resp.GetResponseStream())
                            {
                                if (stream != null)
                                {
                                    using (StreamReader sr = new StreamReader(stream))
                                    {
                                        content = sr.ReadToEnd();
                                        // The status is returned while the response is still open;
                                        // the using blocks dispose it afterwards.
                                        return ((HttpWebResponse)resp).StatusCode;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException we)
            {
                if (we.Response != null)
                {
                    HttpWebResponse webResponse = (we.Response as HttpWebResponse);
                    if (resetConnectionOnError && webResponse.StatusCode != HttpStatusCode.NotFound && webResponse.StatusCode != HttpStatusCode.Unauthorized && webResponse.StatusCode != HttpStatusCode.InternalServerError && webResponse.StatusCode != HttpStatusCode.Forbidden)
                    {
                        try
                        {
                            ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                            if (servicePoint != null)
                            {
                                servicePoint.CloseConnectionGroup(servicePointName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return DownloadString(url, ref content, cwr, false);
                    }
                    else if (webResponse.StatusCode == HttpStatusCode.NotFound)
                    {
                        ret = HttpStatusCode.NotFound;
                    }
                }
                else if (resetConnectionOnError)
                {
                    try
                    {
                        ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                        if (servicePoint != null)
                        {
                            servicePoint.CloseConnectionGroup(servicePointName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return DownloadString(url, ref content, cwr, false);
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Returns the plain-text body on success, the literal string "Forbidden" for 401 or 403,
        /// and null for any other failure. Unlike the download helpers, a missing response and
        /// statuses other than 404 and 500 get one retry.
        /// </summary>
        public static string GetUpdates(string url, ControlledWebRequest cwr, bool resetConnectionOnError = true)
        {
            Uri uri = null;
            string servicePointName = string.Empty;

            try
            {
                uri = new Uri(url);
                servicePointName = uri.Host;

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                if (cwr != null)
                {
                    cwr.WebReq = req;
                }
                if (req != null)
                {
                    req.ConnectionGroupName = servicePointName;
                    // The header value is the current UTC date in yyyy-MM-dd form followed by the
                    // suffix ".01*".
                    req.Headers.Add("gb-latest", DateTime.UtcNow.ToString("yyyy-MM-dd") + ".01*");
                    req.Accept = "text/plain";
                    req.Headers.Add("gb-cuid", "CLIENT_ID_PLACEHOLDER");
                    req.Headers.Add("gb-nonce", "CLIENT_ID_PLACEHOLDER");
                    req.Headers.Add("gb-api-version", "2.0");
                    req.Headers.Add("pelnonor-id", "2.0");
                    req.KeepAlive = true;
                    req.Proxy = null;
                    req.ReadWriteTimeout = 60000;
                    req.Timeout = 60000;
                    req.ServicePoint.ConnectionLimit = 5;

                    using (WebResponse resp = req.GetResponse())
                    {
                        if (resp != null)
                        {
                            using (Stream stream = resp.GetResponseStream())
                            {
                                if (stream != null)
                                {
                                    using (StreamReader sr = new StreamReader(stream))
                                    {
                                        return sr.ReadToEnd();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (WebException we)
            {
                if (we.Response != null)
                {
                    HttpWebResponse webResponse = (we.Response as HttpWebResponse);
                    // 401 and 403 are checked before the retry test, so they never trigger a
                    // connection reset.
                    if (webResponse.StatusCode == HttpStatusCode.Forbidden || webResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return "Forbidden";
                    }
                    else if (resetConnectionOnError && webResponse.StatusCode != HttpStatusCode.NotFound && webResponse.StatusCode != HttpStatusCode.InternalServerError)
                    {
                        try
                        {
                            ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                            if (servicePoint != null)
                            {
                                servicePoint.CloseConnectionGroup(servicePointName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        return GetUpdates(url, cwr, false);
                    }
                }
                else if (resetConnectionOnError)
                {
                    try
                    {
                        ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                        if (servicePoint != null)
                        {
                            servicePoint.CloseConnectionGroup(servicePointName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    return GetUpdates(url, cwr, false);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Copies the source into tempStoragePath and uploads that copy, so later changes to the
        /// original do not affect the bytes sent. Returns true only for a 201 response; every
        /// failure path returns false or the retry's result. The copy is removed at the end.
        /// </summary>
        public static bool UploadBlockBlob(string tempStoragePath, string contentType, string url, string filePath, string postId, string boardId, UploadProgressMessageHandler progressHandler, ControlledWebRequest cwr, bool resetConnectionOnError = true)
        {
            bool ret = false;
            string tempFilePath = string.Empty;
            Uri uri = null;
            string servicePointName = string.Empty;

            try
            {
                // The temp name is the UTC time down to ten-millionths of a second. "hh" is the
                // 12-hour clock field.
                tempFilePath = Path.Combine(tempStoragePath, DateTime.UtcNow.ToString("yyyy-MM-dd_hh-mm-ss-fffffff"));
                // If the copy fails, no request is made and the method returns false.
                if (FileSystem.CopyFile(filePath, tempFilePath, true, false, true))
                {
                    using (FileStream fileStream = System.IO.File.Open(tempFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        int fileuploadPercentage = 0;
                        byte[] buffer = new byte[1020];
                        long contentLength = fileStream.Length;

                        uri = new Uri(url);
                        servicePointName = uri.Host;

                        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                        if (cwr != null)
                        {
                            cwr.WebReq = req;
                        }
                        req.ConnectionGroupName = servicePointName;
                        req.Method = "PUT";
                        req.ProtocolVersion = HttpVersion.Version11;
                        req.ContentType = contentType;
                        req.ContentLength = contentLength;
                        // With buffering off and ContentLength set in advance, the file is
                        // streamed as it is read instead of being held in memory. The bytes
                        // written must match contentLength exactly.
                        req.AllowWriteStreamBuffering = false;
                        req.Headers.Add("x-ms-blob-type", "BlockBlob");
                        req.Headers.Add("gb-api-version", "2.0");
                        req.Headers.Add("pelnonor-id", "2.0");
                        req.KeepAlive = true;
                        req.Proxy = null;
                        req.ReadWriteTimeout = 60000;
                        req.Timeout = 60000;
                        req.ServicePoint.ConnectionLimit = 5;

                        using (Stream requestStream = req.GetRequestStream())
                        {
                            // Each write may block for up to 20 seconds before failing.
                            if (requestStream.CanTimeout) requestStream.WriteTimeout = 20000;
                            int totalBytes = 0;
                            int bytesRead = 0;
                            DateTime lastProgressMessage = DateTime.Now.AddSeconds(-5);
                            do
                            {
                                // The final pass reads 0 bytes and writes nothing, which ends the
                                // loop.
                                bytesRead = fileStream.Read(buffer, 0, buffer.Length);
                                totalBytes += bytesRead;
                                requestStream.Write(buffer, 0, bytesRead);
                                requestStream.Flush();
                                if (progressHandler != null && contentLength > 0)
                                {
                                    DateTime currProgressMessage = DateTime.Now;
                                    if (currProgressMessage.Subtract(lastProgressMessage).TotalSeconds >= 1)
                                    {
                                        // contentLength is long, so the product cannot overflow.
                                        // For example, 5100 of 20400 bytes gives 25. A zero-byte
                                        // file reports no progress.
                                        fileuploadPercentage = (int)((100L * totalBytes) / contentLength);
                                        progressHandler(postId, boardId, fileuploadPercentage);
                                        lastProgressMessage = currProgressMessage;
                                    }
                                }
                                // Pausing 50 ms per 1020-byte block limits the upload to about
                                // 20400 bytes per second, about 20 KB/s.
                                System.Threading.Thread.Sleep(50);
                            }
                            while (bytesRead > 0);
                        }

                        using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                        {
                            if (resp != null)
                            {
                                using (Stream stream = resp.GetResponseStream())
                                {
                                    if (stream != null)
                                    {
                                        using (StreamReader sr = new StreamReader(stream))
                                        {
                                            // The response body is read and discarded; only the
                                            // status is used.
                                            sr.ReadToEnd();
                                        }
                                    }
                                }
                            }
                            ret = resp != null && (int)resp.StatusCode == 201;
                        }
                    }
                }
            }
            catch (WebException we)
            {
                if (we.Response != null)
                {
                    HttpWebResponse webResponse = (we.Response as HttpWebResponse);
                    // Retries once on the same terms as DownloadFile. The retry makes and deletes
                    // its own temp copy, and its result replaces ret.
                    if (resetConnectionOnError && webResponse.StatusCode != HttpStatusCode.NotFound && webResponse.StatusCode != HttpStatusCode.Unauthorized && webResponse.StatusCode != HttpStatusCode.InternalServerError && webResponse.StatusCode != HttpStatusCode.Forbidden)
                    {
                        try
                        {
                            ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                            if (servicePoint != null)
                            {
                                servicePoint.CloseConnectionGroup(servicePointName);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        ret = UploadBlockBlob(tempStoragePath, contentType, url, filePath, postId, boardId, progressHandler, cwr, false);
                    }
                }
                else if (resetConnectionOnError)
                {
                    try
                    {
                        ServicePoint servicePoint = ServicePointManager.FindServicePoint(uri);
                        if (servicePoint != null)
                        {
                            servicePoint.CloseConnectionGroup(servicePointName);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    ret = UploadBlockBlob(tempStoragePath, contentType, url, filePath, postId, boardId, progressHandler, cwr, false);
                }
            }
            catch (Exception)
            {
            }
            // Runs after every path, including a retry, and removes this attempt's copy. A failed
            // delete is ignored.
            if (!string.IsNullOrEmpty(tempFilePath) && System.IO.File.Exists(tempFilePath))
            {
                try { System.IO.File.Delete(tempFilePath); } catch (Exception) { }
            }
            return ret;
        }

        /// <summary>
        /// Concatenates the entries of element in the order given by the indices in segment; an
        /// index may appear more than once. For example, element {"ab","cd","ef"} with segment
        /// {2,0,2} gives "efabef". An empty segment gives "", and an index out of range throws.
        /// </summary>
        public static string Unify(string[] element, int[] segment)
        {
            string val = "";
            for (int ctr = 0; ctr < segment.Length; ctr++)
            {
                val += element[segment[ctr]];
            }
            return val;
        }

        /// <summary>
        /// After joining, hash is read as (find, replace) pairs applied in order, so later pairs
        /// see the output of earlier ones. Continuing the example, the pair {"ef","x"} turns
        /// "efabef" into "xabx". A hash of odd length throws on its last entry, and an empty find
        /// string makes Replace throw.
        /// </summary>
        public static string Unify(string[] element, int[] segment, string[] hash)
        {
            string val = "";
            val = Unify(element, segment);
            for (int ctr = 0; ctr < hash.Length; ctr += 2)
            {
                val = val.Replace(hash[ctr], hash[ctr + 1]);
            }
            return val;
        }
    }
}
