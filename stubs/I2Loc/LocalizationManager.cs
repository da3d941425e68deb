// Stands in for I2 Localization (I2.Loc): its LocalizationManager's current language. src/ imports
// I2.Loc (GameManager, SpringTreeView) and calls nothing of it; the game translates with its own
// LangConfig.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage { get; set; }
    }
}
