// Stand-in of the game's web server (not its code): the files that the client downloads.
using System.Text;

namespace StandIn
{
    public partial class StandInServer
    {
        void DownloadHandlers()
        {
            foreach (var path in store.downloads.Keys)
                web.On(path, r => store.downloads.TryGetValue(r.Path, out var content) ? Encoding.UTF8.GetBytes(content) : null);
        }
    }
}
