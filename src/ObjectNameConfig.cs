/*
 * Lazily created singleton that maps object names to the task that unlocks each one, read from the
 * ObjectNameConfig game config. Init must be called before lookups, because until then every name
 * reports as locked. Calling Init again replaces the table rather than adding to it.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

/// <summary>
/// 对象配置
/// </summary>
public class ObjectNameConfig
    {

        /// <summary>
        /// 单例
        /// </summary>
        static ObjectNameConfig _instance;

        /// <summary>
        /// 数据
        /// </summary>
        Dictionary<string, string> _items = new Dictionary<string, string>();

        /// <summary>
        /// 实例对象
        /// </summary>
        private ObjectNameConfig()
        {

        }

        /// <summary>
        /// 获取单利
        /// </summary>
        public static ObjectNameConfig Current
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ObjectNameConfig();
                }

                return _instance;
            }
        }

        /// <summary>
        /// 判断对象(名字)是否激活
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public bool IsUnlocked(string key, UserModel model)
        {
            // Names missing from the table are locked. A listed name is unlocked when model
            // reports its task active, and that task string is empty when the config item had no
            // active field.
            if (_items.ContainsKey(key))
            {
                return model.IsActive(_items[key]);
            }

            return false;
        }

        /// <summary>
        /// 初始化对象
        /// </summary> 
        public void Init()
        {
            _items.Clear();
            //获取数据
            Dictionary<string, MTJSONObject> dataDic = Singleton<GameConfig>.Instance.GetConfig("ObjectNameConfig").dict;

            if (dataDic != null)
            {
                //判断有没有数据
                if (dataDic.Count != 1)
                {
                    MTDebug.LogError("[ObjectNameConfig] Init ObjectConfig should has only one object.");
                }
                var dicter = dataDic.GetEnumerator();
                dicter.MoveNext();
                Dictionary<string, MTJSONObject> items = dicter.Current.Value.dict;
                if (items.Count > 0)
                {
                    dicter = items.GetEnumerator();
                    //遍历获取数据
                    while (dicter.MoveNext())
                    {
                        // Each item key becomes a name and its active field becomes the task. The
                        // keys come from a dictionary, so Add never meets a duplicate.
                        _items.Add(dicter.Current.Key, dicter.Current.Value.GetString("active", string.Empty));
                    }
                }
                else
                {

                    MTDebug.LogError("[ObjectNameConfig] Init ObjectConfig has no items.");
                }
            }
            else
            {
                MTDebug.LogError("[ObjectNameConfig] Init ObjectConfig is null");
            }
        }

        public void DebugInfo()
        {
            var dicter = _items.GetEnumerator();
            while (dicter.MoveNext())
            {
            }
        }
    }
