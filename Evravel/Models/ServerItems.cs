/*
 * Observable list of server wrappers; ServerUIItem.ToString returns the server's Name so list
 * controls can display it without a template.
 */
using System.Collections.ObjectModel;
using DMCStack.MediaServer;

namespace Evravel.Models
{
    public class ServerItems : ObservableCollection<ServerUIItem>
    {

    }

    public class ServerUIItem
    {
        public Server server { get; set; }

        public ServerUIItem(Server s)
        {
            server = s;
        }

        public override string ToString()
        {
            return this.server.Name;
        }
    }

}
