/*
 * Writes the player's total spring water count into a Text every frame, reading a lazily cached
 * SpringTreeDataModel. It does nothing while the Text is unassigned or the model lookup returns
 * null.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class SpringTreeWaterCanIconView : MonoBehaviour
{
    [Tooltip("水滴数量")]
    [SerializeField] private Text _waterNum;
    private SpringTreeDataModel _treeDataModel;
    private SpringTreeDataModel treeDataModel
    {
        get
        {
            if (_treeDataModel == null)
            {
                _treeDataModel = Singleton<GameManager>.Instance.User.GetDataModel<SpringTreeDataModel>();
            }
            return _treeDataModel;
        }
    }

    private void Update()
    {
        if (_waterNum == null)
        {
            return;
        }
        if (treeDataModel == null)
        {
            return;
        }
        _waterNum.text = treeDataModel.waterCount.ToString();
    }
}
