using System;
using System.Threading;
using System.Windows;

namespace Evravel.ViewUtils
{
    /// <summary>
    /// Keeps one instance of the program per user: a second one ends at once.
    /// </summary>
    public static class WpfSingleInstance
    {
        // Held for the life of the process; the name is released when it ends.
        private static Mutex instanceMutex;

        public static void Make(string name, Application app)
        {
            bool createdNew;
            instanceMutex = new Mutex(true, name + "_" + Environment.UserName, out createdNew);
            if (!createdNew)
            {
                Environment.Exit(0);
            }
        }
    }
}
