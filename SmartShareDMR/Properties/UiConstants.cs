namespace SmartShareDMR.Properties
{
    class UiConstants
    {
        // The language file, a resource of this program.
        public const string LanguageConfigPath = "/SmartShareDMR;component/Resources/language.xml";
    }

    class ConstFile
    {
        // The renderer's registry key under HKLM\SOFTWARE.
        public const string REG_Setting = @"GALRALIO\SELSALIO Smart Share";
    }
}
