using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace Control_WPF_HOST_down
{
    /// <summary>
    /// The bar's tooltips from the host program's language file (each key element holds its text
    /// in &lt;language&gt;), found by the pack path the host hands over.
    /// </summary>
    class language
    {
        public List<btnTooltip> Button_Tooltip_menu(string lan_path)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(Application.GetResourceStream(new Uri(lan_path, UriKind.RelativeOrAbsolute)).Stream);
            object tooltip = new btnTooltip();
            foreach (System.Reflection.FieldInfo field in typeof(btnTooltip).GetFields())
            {
                XmlNode text = doc.SelectSingleNode("//" + field.Name + "/language");
                field.SetValue(tooltip, text == null ? null : text.InnerText);
            }
            return new List<btnTooltip> { (btnTooltip)tooltip };
        }
    }

    struct btnTooltip
    {
        public string locSeek, locPlay, locPause, locStop, locPrev, locNext, locMute, locSound;
    }

    /// <summary>
    /// The bar's log; the bar writes nothing to it yet.
    /// </summary>
    class logwrite
    {
    }
}
