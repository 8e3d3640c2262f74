using System.Configuration;

namespace ZallaVan.Properties {
    
    internal sealed partial class Settings {
        
        // Mono setzt die Werte aus <userSettings> in ZallaVan.exe.config beim Laden auf die Vorgaben zurück
        // (die Benutzerebene erbt sie ohne Wert); sie gelten hier wie unter .NET Framework, solange user.config
        // für die Einstellung nichts anderes hält.
        protected override void OnSettingsLoaded(object sender, SettingsLoadedEventArgs e) {
            base.OnSettingsLoaded(sender, e);
            if (ConfigurationManager.GetSection("userSettings/ZallaVan.Properties.Settings") is ClientSettingsSection abschnitt)
                foreach (SettingElement einstellung in abschnitt.Settings)
                    if (PropertyValues[einstellung.Name] is SettingsPropertyValue wert && Equals(wert.PropertyValue, wert.Property.DefaultValue))
                        wert.PropertyValue = einstellung.Value.ValueXml.InnerText;
        }
    }
}
