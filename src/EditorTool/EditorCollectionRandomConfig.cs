/*
 * Wraps a CollectRandomConfig so it can sit on a GameObject. Init creates it only when absent,
 * Reset clears it, and GetJsonData hands off to it, so Init must run before GetJsonData.
 */
using UnityEngine;

namespace EditorTool
{
    public class EditorCollectionRandomConfig : MonoBehaviour
    {
        public CollectRandomConfig collctionConf;

        public void Reset()
        {
            collctionConf = null;
        }

        public void Init()
        {
            if (collctionConf == null)
            {
                collctionConf = new CollectRandomConfig();
            }
        }

        //jsondata
        public QuabeRex.Utils.MTJSONObject GetJsonData()
        {
            return collctionConf.GetJsonData();
        }
    }
}
