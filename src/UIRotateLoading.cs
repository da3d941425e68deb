using UnityEngine;

/// <summary>
/// The spinner on a locked map area: it turns while the area's unlocked art is still missing
/// (being downloaded) and hides once the art is there.
/// </summary>
public class UIRotateLoading : MonoBehaviour
{
    [SerializeField]
    private Transform _spinner;
    public float degreesPerSecond = 180f;

    private AreaItem _item;

    public void InitAreaItem(AreaItem item)
    {
        _item = item;
    }

    public void UpdateView()
    {
        bool loading = _item != null && _item.HasUnlockMissingAsset();
        if (_spinner != null)
        {
            _spinner.gameObject.SetActive(loading);
        }
    }

    private void Update()
    {
        if (_spinner != null && _spinner.gameObject.activeSelf)
        {
            _spinner.Rotate(0f, 0f, -degreesPerSecond * Time.deltaTime);
        }
    }
}
