using System;
using System.Text;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Windows.Data.Json;
using static Microsoft.WindowsAzure.MobileServices.JsonExtensions;

namespace SeldeMex
{
    /// <summary>
    /// Board link carried in a QR code as JSON text.
    /// </summary>
    public class BoardQRCode
    {
        public string App { get; set; }
        public int Ver { get; set; }
        public string BoardId { get; set; }
        public string DisplayName { get; set; }

        public BoardQRCode(string boardId, string dn)
        {
            App = "GBoardApp";
            Ver = 1;
            BoardId = boardId;
            DisplayName = dn;
        }

        /// <summary>
        /// App stays null and Ver stays 0, so this instance fails IsValidQRCode until a load
        /// succeeds.
        /// </summary>
        public BoardQRCode()
        {
            BoardId = string.Empty;
            DisplayName = string.Empty;
        }

        public string GetQRJsonString()
        {
            try {
                JsonObject jsonObj = new JsonObject();
                if (!string.IsNullOrEmpty(App))
                {
                    jsonObj.Add(nameof(App), JsonValue.CreateStringValue(App));
                }
                // The output always uses the version 2 layout, whatever Ver holds, because Id and
                // DisplayName below are Base64 of UTF-8 bytes.
                jsonObj.Add(nameof(Ver), JsonValue.CreateNumberValue(2));
                if (!string.IsNullOrEmpty(BoardId))
                {
                    // The key is "Id", not BoardId. Example: "AB" is written as "QUI=".
                    jsonObj.Add("Id", JsonValue.CreateStringValue(Convert.ToBase64String(Encoding.UTF8.GetBytes(BoardId))));
                }
                if (!string.IsNullOrEmpty(DisplayName))
                {
                    jsonObj.Add(nameof(DisplayName), JsonValue.CreateStringValue(Convert.ToBase64String(Encoding.UTF8.GetBytes(DisplayName))));
                }
                return jsonObj.Stringify();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns 0 when loaded, 1 when Ver is above 2, and -1 on a parse error or a Ver of 0 or
        /// below. Fields set before a failure keep their new values.
        /// </summary>
        public int LoadFromQRJsonString(string qrJsonString)
        {
            int ret = -1;
            try
            {
                JsonValue jsonValue = JsonValue.Parse(qrJsonString);

                Ver = jsonValue.Get(nameof(Ver)).AsInteger() ?? default(int);
                // This is checked before any other field is read, so a newer code leaves App,
                // BoardId and DisplayName as they were.
                if (Ver > 2)
                {
                    return 1;
                }
                App = jsonValue.Get(nameof(App)).AsString();
                switch (Ver)
                {
                    case 1:
                        BoardId = jsonValue.Get(nameof(BoardId)).AsString();
                        DisplayName = jsonValue.Get(nameof(DisplayName)).AsString();
                        if (string.IsNullOrEmpty(DisplayName))
                        {
                            DisplayName = BoardId.Replace(GBoardPath.S_BOARDLINK_PREFIX, GBoardPath.S_BOARDLINK_DIR);
                        }
                        return 0;
                    case 2:
                        BoardId = jsonValue.Get("Id").AsString();
                        if (!string.IsNullOrEmpty(BoardId))
                        {
                            BoardId = Encoding.UTF8.GetString(Convert.FromBase64String(BoardId));
                        }
                        DisplayName = jsonValue.Get(nameof(DisplayName)).AsString();
                        if (string.IsNullOrEmpty(DisplayName))
                        {
                            // A null BoardId makes Replace throw, which gives -1.
                            DisplayName = BoardId.Replace(GBoardPath.S_BOARDLINK_PREFIX, GBoardPath.S_BOARDLINK_DIR);
                        }
                        else
                        {
                            DisplayName = Encoding.UTF8.GetString(Convert.FromBase64String(DisplayName));
                        }
                        
                        return 0;
                }
            }
            catch (Exception)
            {
            }
            return ret;
        }

        /// <summary>
        /// Valid only with a Ver of 1 or more, App exactly "GBoardApp" and a non-empty BoardId.
        /// DisplayName is not checked.
        /// </summary>
        public bool IsValidQRCode()
        {
            if (Ver < 1)
            {
                return false;
            }
            if (string.IsNullOrEmpty(App) || App != "GBoardApp")
            {
                return false;
            }
            if (string.IsNullOrEmpty(BoardId))
            {
                return false;
            }
            return true;
        }
    }
}
