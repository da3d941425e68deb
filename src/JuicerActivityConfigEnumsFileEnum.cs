/*
 * Names the five juicer config files, numbered zero to four in order.
 */
using UnityEngine;

public enum JuicerActivityConfigEnumsFileEnum
{
    JuicerStaticConf,   
    JuicerRewardConf,   
    JuicerNpcConf,   
    JuicerJuiceConf,   
    JuicerGlobalConf,   
}
