/*
 * Reads localized strings by key from the embedded Strings resource in App's assembly and turns
 * each "\n" into Environment.NewLine.
 */
using System;
using System.Windows;
using System.Resources;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Text;

namespace SmartShareIntro
{
    class StringResource
    {
        static ResourceManager rm = new ResourceManager("SmartShareIntro.Strings.Strings", typeof(App).Assembly);
        public string this[string key]
        {
            get 
            {
                // GetString returns null for an unknown key, so the Replace below throws for it.
                string strRC = rm.GetString(key);
                return strRC.Replace("\n", Environment.NewLine);
            }
        }
    }
}
