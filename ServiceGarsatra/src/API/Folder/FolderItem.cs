/*
 * Holds one folder from the folder list reply, as mapped by its JSON attributes, and supplies its
 * display text.
 */
using Newtonsoft.Json;
using Service.Garsatra.Properties;

namespace Service.Garsatra.API.Folder
{
    public class FolderItem
    {
        /// <summary>
        /// Only a null title falls back to the localized unsorted-folder text. An empty title is
        /// returned as it is.
        /// </summary>
        public override string ToString()
        {
            return Title ?? Resources.Folder_Unsorted;
        }

        #region [. Params .]

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("items_count")]
        public int ItemsCount { get; set; }

        [JsonProperty("access_policy")]
        public string AccessPolicy { get; set; }

        [JsonProperty("time")]
        public string Time { get; set; }

        [JsonProperty("id")]
        public string Identity { get; set; }

        #endregion
    }
}
