/*
 * Fetches cross-promotion ad descriptions for a banner type, keeps a per-entry JSON cache on disk
 * and reports the outcome through the OnLoaded and OnFailed events. Load either serves a bundled
 * Resources entry on the first request or downloads the server list, and the download's completion
 * handler passes control to ParseData. ParseData compares the downloaded text (NewInfo) with the
 * cached file for the same entry id (OldInfo), picks which one to return, and writes the chosen
 * values back to disk through ChangeJson. GetParsedAdData, GetId and ChangeJson select an entry by
 * one rule: the system language node, else the default language node, then the first entry whose
 * type matches. PlayerPrefs holds the last loaded id and the first-request flag per type, and file
 * reads and writes are confined to the data path.
 */
namespace CrossPromoSystem
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using System.Net;
    using SimpleJSON;
    using System.Text;
    using System.IO;
    using UnityEngine.Networking;

    public class AdInfoLoader
    {
        /// <summary>
        /// Text of the cached file for the current entry id, set in ParseData; empty when there is
        /// no cache.
        /// </summary>
        public string OldInfo { private set; get; }
        /// <summary>
        /// Raw server response, replaced only when a download finishes without error.
        /// </summary>
        public string NewInfo { private set; get; }

        private string _systemLanguageCode;

        /// <summary>
        /// Load appends the app version, identifier and unique identifier to this as path segments.
        /// </summary>
        private string _serverRequestUrl = "http://promo.example/rest/games/getPromoList";
        private string _serverUrl;

        /// <summary>
        /// Cache files are named by prefixing the entry id, so id 42 is stored as "42adinfo.json"
        /// in the data path.
        /// </summary>
        private string _fileName = "adinfo.json";
        private string _dataPath;

        /// <summary>
        /// Used when the JSON has no node for the system language code.
        /// </summary>
        private string _defauldLanguageCode = "EN";

        /// <summary>
        /// In the editor the cache lives in streaming assets, which is created if absent; on
        /// devices it lives in the persistent data path.
        /// </summary>
        public AdInfoLoader()
        {
            if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
            {
                _dataPath = Application.streamingAssetsPath;

                if (!Directory.Exists(_dataPath))
                {
                    Directory.CreateDirectory(_dataPath);
                }
            }
            else
            {
                _dataPath = Application.persistentDataPath;
            }


            _systemLanguageCode = LanguageHelper.GetLanguageCode();
            OldInfo = string.Empty;
            NewInfo = string.Empty;
        }

        /// <summary>
        /// On the first request for a type, with local preloading enabled, the bundled ad is
        /// delivered without any network call. The flag is then set, so later calls go to the
        /// server. If the bundled data can't be parsed, the server path runs instead.
        /// </summary>
        public void Load(CROSS_TYPE type)
        {
            if (IsFirstRequest(type) && CrossPromo.FirstPreloadLocal)
            {
                var localAd = GetFirstLocalAdData(type);
                if (localAd != null)
                {
                    SetFirstRequest(type, true);
                    if (OnLoaded != null)
                        OnLoaded(localAd);
                    return;
                }
            }

            _serverUrl = _serverRequestUrl + "/" + CrossPromo.AppVersion + "/" + CrossPromo.Identifier +
                         "/" + CrossPromo.UniqueIdentifier;
            // The download is asynchronous; Load returns before any event is raised.
            var wc = new WebClient();
            wc.DownloadDataCompleted += (sender, e) =>
            {
                if (e.Error == null)
                {
                    NewInfo = Encoding.UTF8.GetString(e.Result);
                }
                (sender as WebClient).Dispose();

                // Runs after a failed download too, so a cached file can still be served offline.
                ParseData(type);
            };

            wc.DownloadDataAsync(new Uri(_serverUrl));
        }

        private void ParseData(CROSS_TYPE type)
        {
            // Placeholder with Id "null" that OnLoaded receives when no data could be obtained, so
            // listeners still get a callback.
            AdData data = new AdData {Id = "null", Type = type};
            var id = string.Empty;
            // With fresh server text, the id it yields is remembered per type; without it, the id
            // remembered from an earlier call selects the cache file.
            if (!string.IsNullOrEmpty(NewInfo))
            {
                id = GetId(type, NewInfo);
                PlayerPrefs.SetString("lastLoadedId" + type, id);
            }
            else
            {
                id = PlayerPrefs.GetString("lastLoadedId" + type);
            }

            // Reads the file that ChangeJson saved for this id, or empty if there is none.
            OldInfo = GetFile(id);
            if (string.IsNullOrEmpty(OldInfo) && string.IsNullOrEmpty(NewInfo))
            {
                if (OnFailed != null)
                    OnFailed(type, "Dont have any json file");

                if (OnLoaded != null)
                    OnLoaded(data);

                return;
            }

            var newData = string.IsNullOrEmpty(NewInfo) ? null : GetParsedAdData(type, JSON.Parse(NewInfo));
            var oldData = string.IsNullOrEmpty(OldInfo) ? null : GetParsedAdData(type, JSON.Parse(OldInfo));

            //if new data is missing but old data exists, send old data
            if (newData == null && oldData != null)
            {
                if (OnLoaded != null)
                    OnLoaded(oldData);
                return;
            }

            //if old data is missing but new data from server exists, save and send new data
            else if (newData != null && oldData == null)
            {
                var tempData = GetParsedAdData(type, JSON.Parse(NewInfo));
                ChangeJson(JSON.Parse(NewInfo), tempData);
                if (OnLoaded != null)
                    OnLoaded(tempData);
                return;
            }
            //if new and old data are missing 
            else if (newData == null && oldData == null)
            {
                if (OnFailed != null)
                    OnFailed(type, "Cant parse any json files");

                if (OnLoaded != null)
                    OnLoaded(data);

                return;
            }
            else
            {
                //check on changes between old and new json
                if (oldData.VideoUrl != newData.VideoUrl)
                    newData.VideoLoaded = false;

                // Writes the new values into the cached JSON tree and saves it under the same id,
                // keeping the cache in step with the server.
                ChangeJson(JSON.Parse(OldInfo), newData);
                if (OnLoaded != null)
                    OnLoaded(newData);
            }
        }


        /// <summary>
        /// Returns the id of the first entry of the type under the language node, by the same rule
        /// as parsing; null when neither the system language nor the default exists, and empty when
        /// the language node has no such entry.
        /// </summary>
        private string GetId(CROSS_TYPE type, string json)
        {
            var jsonNode = JSON.Parse(json);
            var systemLanguage = _systemLanguageCode;
            var languageNode = jsonNode[systemLanguage];

            if (languageNode == null)
            {
                systemLanguage = _defauldLanguageCode;
                languageNode = jsonNode[systemLanguage];
            }

            if (languageNode == null)
                return null;

            foreach (JSONNode mainElem in languageNode.Children)
            {
                foreach (JSONNode elem in mainElem.Children)
                {
                    if (elem["type"] == null || (elem["type"].Value.ToUpper() == "SMALL" ? CROSS_TYPE.SMALL : CROSS_TYPE.BIG) != type)
                        continue;
                    return elem["id"].Value;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns null, not the placeholder, when the language is missing or no entry matches. Any
        /// type string other than "SMALL" (compared after ToUpper) counts as BIG.
        /// </summary>
        private AdData GetParsedAdData(CROSS_TYPE type, JSONNode info)
        {
            if (info == null)
            {
                if (OnFailed != null)
                    OnFailed(type, "Dont have parse data for " + type);

                return null;
            }

            var systemLanguage = _systemLanguageCode;
            var languageNode = info[systemLanguage];

            if (languageNode == null)
            {
                systemLanguage = _defauldLanguageCode;
                languageNode = info[systemLanguage];
            }

            if (languageNode == null)
            {
                if (OnFailed != null)
                    OnFailed(type, "Dont have language " + systemLanguage + " " + type);

                return null;
            }

            foreach (JSONNode mainElem in languageNode.Children)
            {
                foreach (JSONNode elem in mainElem.Children)
                {
                    if (elem["type"] == null)
                        continue;

                    var tempType = elem["type"].Value.ToUpper() == "SMALL"
                        ? CROSS_TYPE.SMALL
                        : CROSS_TYPE.BIG;
                    if (tempType != type) continue;

                    var data = new AdData();
                    data.Id = elem["id"].Value;
                    data.LanguageCode = systemLanguage;
                    data.Type = tempType;
                    data.Name = elem["name"].Value;
                    data.AppUrl = elem["appUrl"].Value;
                    data.PackageName = elem["packageName"].Value;
                    // The device id is appended only once, so parsing a saved file that already
                    // carries it doesn't add it again.
                    if (!data.AppUrl.Contains("&device_id="))
                        data.AppUrl = data.AppUrl + "&device_id=" + CrossPromo.UniqueIdentifier;
                    data.VideoUrl = elem["videoUrl"].Value;
                    data.CallToAction = elem["callToAction"].Value;

                    if (data.Type == CROSS_TYPE.BIG)
                    {
                        data.BtnColor = elem["btnColor"].Value;
                        data.BtnTxtColor = elem["btnTextColor"].Value;
                    }

                    // Titles are kept in JSON order; a missing title node gives an empty array.
                    var tempTxt = new List<String>();
                    foreach (var title in elem["title"].Children)
                    {
                        tempTxt.Add(title.Value);
                    }

                    data.Title = tempTxt.ToArray();

                    // The video path joins id, language, name and type; for example id "7", "EN",
                    // name "Run", BIG gives "7ENRunBIG.mp4" in the data path.
                    var videoPath = _dataPath + "/" + data.Id + systemLanguage + data.Name + data.Type + ".mp4";
                    // An entry whose video path would leave the data path is skipped, and the
                    // search moves on to the next matching entry.
                    if (!IsInDataPath(videoPath))
                        continue;
                    // VideoLoaded only records whether the file is already on disk.
                    data.VideoLoaded = File.Exists(videoPath);
                    data.LocalVideoPath = videoPath;


                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// Overwrites the matching entry in the given tree with the values in data, then saves the
        /// whole tree as the cache file for data.Id.
        /// </summary>
        private void ChangeJson(JSONNode json, AdData data)
        {
            if (json == null || data == null)
            {
                if (OnFailed != null)
                    OnFailed(data.Type, "Dont have parse data to change");
            }

            var systemLanguage = _systemLanguageCode;
            var languageNode = json[systemLanguage];

            if (languageNode == null)
            {
                systemLanguage = _defauldLanguageCode;
                languageNode = json[systemLanguage];
            }

            if (languageNode == null)
            {
                if (OnFailed != null)
                    OnFailed(data.Type, "Dont have language to change");

                return;
            }

            var changed = false;
            foreach (JSONNode mainElem in languageNode.Children)
            {
                foreach (JSONNode elem in mainElem.Children)
                {
                    // Uses the same rule as parsing and takes only the first match, so the entry
                    // that gets updated is the one that was read.
                    if (elem["type"] == null)
                        continue;
                    var tempType = elem["type"].Value.ToUpper() == "SMALL"
                        ? CROSS_TYPE.SMALL
                        : CROSS_TYPE.BIG;
                    // The flag keeps later entries of the same type untouched once the first one
                    // has been written.
                    if (tempType != data.Type || changed) continue;
                    changed = true;

                    elem["name"].Value = data.Name;
                    if (!data.AppUrl.Contains("&device_id="))
                        data.AppUrl = data.AppUrl + "&device_id=" + CrossPromo.UniqueIdentifier;
                    elem["appUrl"].Value = data.AppUrl;
                    elem["packageName"].Value = data.PackageName;
                    elem["videoUrl"].Value = data.VideoUrl;
                    elem["callToAction"].Value = data.CallToAction;
                    if (data.Type == CROSS_TYPE.BIG)
                    {
                        elem["btnColor"].Value = data.BtnColor;

                        elem["btnTextColor"].Value = data.BtnTxtColor;
                    }


                    // Titles are overwritten pairwise by position; JSON titles beyond the data's
                    // array keep their old text.
                    var j = 0;
                    foreach (var title in elem["title"].Children)
                    {
                        if (j >= data.Title.Length) continue;
                        title.Value = data.Title[j];
                        j++;
                    }
                }
            }

            // Same path scheme that GetFile reads, so the next ParseData for this id finds this
            // file.
            SaveFile(_dataPath + "/" + data.Id + _fileName, json.ToString());
        }


        /// <summary>
        /// Reads the bundled "LocalAd/LocalInfo" text asset and parses it with the normal entry
        /// rules.
        /// </summary>
        private AdData GetFirstLocalAdData(CROSS_TYPE type)
        {
            var localInfo = GetFileFromResources("LocalInfo");
            var data = string.IsNullOrEmpty(localInfo) ? null : GetParsedAdData(type, JSON.Parse(localInfo));
            if (data == null)
                return null;
            // This is a Resources path, not a file path, and VideoLoaded is forced true so no
            // download is attempted for the bundled video.
            data.LocalVideoPath = "LocalAd/LocalVideo";
            data.VideoLoaded = true;

            return data;
        }

        /// <summary>
        /// The key is per type, so SMALL and BIG each get one bundled first showing.
        /// </summary>
        private bool IsFirstRequest(CROSS_TYPE type)
        {
            return !PlayerPrefs.HasKey("FirstRequest" + type);
        }

        private void SetFirstRequest(CROSS_TYPE type, bool enable)
        {
            if (enable)
            {
                PlayerPrefs.SetString("FirstRequest" + type, "TRUE");
            }
            else
            {
                PlayerPrefs.DeleteKey("FirstRequest");
            }
        }

        private void LoadData(AdData data)
        {
            if (OnLoaded != null)
                OnLoaded(data);
        }

        private void SaveFile(string path, string file)
        {
            // Writes outside the data path are dropped without raising OnFailed.
            if (!IsInDataPath(path))
                return;

            File.WriteAllText(path, file, Encoding.UTF8);
        }

        private string GetFile(string id)
        {
            // No id means no cache file to look up.
            if (string.IsNullOrEmpty(id))
                return string.Empty;

            var path = _dataPath + "/" + id + _fileName;
            if (IsInDataPath(path) && File.Exists(path))
                return File.ReadAllText(path, Encoding.UTF8);

            return string.Empty;
        }

        /// <summary>
        /// Both paths are normalised before comparison, and the trailing separator stops a sibling
        /// such as "/data2/x" matching the base "/data". Paths that can't be resolved count as
        /// outside.
        /// </summary>
        private bool IsInDataPath(string path)
        {
            try
            {
                var basePath = Path.GetFullPath(_dataPath)
                    .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string GetFileFromResources(string id)
        {
            // Resources paths have no extension, so "LocalAd/LocalInfo" loads the bundled text
            // asset of that name.
            var file = Resources.Load<TextAsset>("LocalAd/" + id);

            if (file != null)
                return file.text;

            return string.Empty;
        }

        /// <summary>
        /// Can fire more than once in one load, for example from GetParsedAdData and then
        /// ParseData, and before OnLoaded.
        /// </summary>
        public event Action<CROSS_TYPE, String> OnFailed;

        /// <summary>
        /// Each branch of Load and ParseData raises this at most once, passing the placeholder when
        /// nothing could be parsed.
        /// </summary>
        public event Action<AdData> OnLoaded;
    }
}
