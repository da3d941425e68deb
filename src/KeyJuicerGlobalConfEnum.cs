/// <summary>
/// Juicer global config keys, cooldownNormal through newGuideOrders, numbered zero to six.
/// </summary>
public enum KeyJuicerGlobalConfEnum
{
    cooldownNormal,   
    cooldownSpecial,   
    probabilitySpecial,   
    factorSpecial,   
    maxOrdersCount,   
    newGuideElements,   
    newGuideOrders,   
}
