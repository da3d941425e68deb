/*
 * Maps a spring tree type to its localized display text by looking up one language key per type.
 * Apple, Cherry and Cacao have keys, and any other type yields an empty string.
 */
using UnityEngine;

public static class SpringTreeHelper
{
    public static string GetTreeDisplayName(SpringTreeType treeType)
    {
        if (treeType == SpringTreeType.Apple)
        {
            return LangConfig.Current.GetLangByKey("SpringSale_Description_ Content1");
        }
        else if (treeType == SpringTreeType.Cherry)
        {
            return LangConfig.Current.GetLangByKey("SpringSale_Description_ Content2");
        }
        else if (treeType == SpringTreeType.Cacao)
        {
            return LangConfig.Current.GetLangByKey("SpringSale_Description_ Content3");
        }
        else
        {
            return string.Empty;
        }
    }
}
