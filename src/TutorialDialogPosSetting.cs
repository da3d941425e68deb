/*
 * Places a tutorial dialog beside a target by projecting the target through the map camera into
 * screen pixels and offsetting it toward the screen centre by fractions of screen size. The result
 * is written into the dialog's local position, relative to its parent.
 */
using UnityEngine;

public class TutorialDialogPosSetting:MonoBehaviour
{
    [Tooltip("距离目标点的垂直距(相对于屏蔽的比例)")]
    [SerializeField]
    private float _vertDisRate;

    [Tooltip("距离目标点的水平距(相对于屏蔽的比例)")]
    [SerializeField]
    private float _horDisRate;

    [Tooltip("是否会矫正Y坐标")]
    [SerializeField]
    private bool _isRefixY;

    [Tooltip("是否会矫正X坐标")]
    [SerializeField]
    private bool _isRefixX;

    public void SetDialogPos(RectTransform dialogRect,RectTransform target)
	{
        if (dialogRect == null || target == null) {
            return;
        }

        Vector3 targetScreenPos = HopEnvController.Current.mapCamera.camera.WorldToScreenPoint(target.transform.position);

        // The offset always points back toward the centre. For example, with a width of 1000, a
        // target at x 800 and a rate of 0.1, the side value is -0.1, so disx is -100.
        float horDirHalf = targetScreenPos.x >= Screen.width * 0.5f ? - _horDisRate : _horDisRate;
        float vertDirHalf = targetScreenPos.y >= Screen.height * 0.5f ? - _vertDisRate : _vertDisRate;
        float disx = horDirHalf * Screen.width;
        float disy = vertDirHalf * Screen.height;

        RectTransform world_ui = dialogRect.parent.GetComponent<RectTransform>();

        // Refixed axes become centre-relative, so the example gives 800 - 500 - 100 = 200. Other
        // axes keep their local value plus the parent offset, and the next assignment removes that
        // offset again, so they stay unchanged.
        Vector3 dialogDefaultPos = new Vector3(_isRefixX ? targetScreenPos.x - Screen.width * 0.5f + disx : dialogRect.localPosition.x + world_ui.localPosition.x,
            _isRefixY ? targetScreenPos.y - Screen.height * 0.5f + disy : dialogRect.localPosition.y + world_ui.localPosition.y,
            dialogRect.localPosition.z);

        dialogRect.localPosition = new Vector3(dialogDefaultPos.x - world_ui.localPosition.x, dialogDefaultPos.y - world_ui.localPosition.y, dialogRect.localPosition.z);

        dialogRect.rect.Set(dialogRect.localPosition.x, dialogRect.localPosition.y, dialogRect.rect.width, dialogRect.rect.height);
	}
}
