/*
 * Carries the folder list reply, with Folders matched by member name.
 */
using Service.Core.Transport.Methods;
using System.Collections.Generic;

namespace Service.Garsatra.API.Folder
{
    public class FolderListResponse : Response
    {
        public List<FolderItem> Folders { get; set; }
    }
}
