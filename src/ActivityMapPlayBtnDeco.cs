/*
 * Shows an activity's badge on the normal and bonus play buttons. It either sets a sprite on both
 * buttons' Image components or places a prefab instance under each button. Subclasses supply the
 * activity type and asset path. The loaded sprite or prefab and the two instances are cached, so
 * later UpdateView calls reuse them. Each decoration object is active only when show is true and
 * the asset has loaded.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public abstract class ActivityMapPlayBtnDeco : MonoBehaviour {

    public enum DecoType {
        Sprite, GameObject
    }

    public Transform normalBtnDeco;
    public Transform bonusBtnDeco;
    public DecoType decoType = DecoType.Sprite;

    Sprite _sprite;
    GameObject _prefab;

    GameObject _gameObjectNormal;
    GameObject _gameObjectBonus;

    protected abstract ActivityType GetActivityType();
    protected abstract string GetAssetPath();

    public virtual void UpdateView(bool show) {
        if (show) {
            if (decoType == DecoType.Sprite) {
                // Loading is tried only while no sprite is cached, and the images are assigned
                // only in this same pass. A failed load is therefore retried on the next call.
                if (_sprite == null && !string.IsNullOrEmpty(GetAssetPath())) {
                    _sprite = Singleton<AssetBundleManager>.Instance.LoadAsset<Sprite>(GetAssetPath());
                    if (_sprite == null) {
                        MTDebug.LogError($"#<活动># 加载活动角标Sprite失败，路径：{GetAssetPath()}");
                    }
                    if (normalBtnDeco != null) {
                        normalBtnDeco.GetComponent<Image>().sprite = _sprite;
                    }
                    if (bonusBtnDeco != null) {
                        bonusBtnDeco.GetComponent<Image>().sprite = _sprite;
                    }
                }
                // A failed load hides both decorations instead of leaving empty images on show.
                show = show && _sprite != null;
            }
            else if (decoType == DecoType.GameObject) {
                // An empty path leaves _prefab null, which later turns show off for both buttons.
                if (_prefab == null) {
                    string assetPath = GetAssetPath();
                    if (!string.IsNullOrEmpty(assetPath)) {
                        _prefab = Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>(assetPath);
                    }
                }

                if (normalBtnDeco != null) {
                    // Each button gets one instance, created on first need. On every call it is
                    // reparented under the button and its local transform is reset.
                    if (_gameObjectNormal == null && _prefab != null) {
                        _gameObjectNormal = Instantiate(_prefab);
                    }
                    if (_gameObjectNormal != null) {
                        _gameObjectNormal.transform.SetParent(normalBtnDeco);
                        _gameObjectNormal.transform.localPosition = Vector3.zero;
                        _gameObjectNormal.transform.localScale = Vector3.one;
                        _gameObjectNormal.transform.localEulerAngles = Vector3.zero;
                    }
                }
                else if (_gameObjectNormal != null) {
                    // Once the button reference is gone, its leftover instance is destroyed so it
                    // does not linger in the scene.
                    DestroyImmediate(_gameObjectNormal);
                    _gameObjectNormal = null;
                }

                if (bonusBtnDeco != null) {
                    if (_gameObjectBonus == null && _prefab != null) {
                        _gameObjectBonus = Instantiate(_prefab);
                    }
                    if (_gameObjectBonus != null) {
                        _gameObjectBonus.transform.SetParent(bonusBtnDeco);
                        _gameObjectBonus.transform.localPosition = Vector3.zero;
                        _gameObjectBonus.transform.localScale = Vector3.one;
                        _gameObjectBonus.transform.localEulerAngles = Vector3.zero;
                    }
                }
                else if (_gameObjectBonus != null) {
                    DestroyImmediate(_gameObjectBonus);
                    _gameObjectBonus = null;
                }

                show = show && _prefab != null;
            }
        }
        // Runs in both modes; when show was false on entry nothing is loaded and both decorations
        // are just hidden.
        if (normalBtnDeco != null) {
            normalBtnDeco.gameObject.SetActive(show);
        }
        if (bonusBtnDeco != null) {
            bonusBtnDeco.gameObject.SetActive(show);
        }
    }
}
