/*
 * Debug overlay that places a grid of text labels, one per board cell, and refreshes them every
 * frame from the current level's grid model. Init must run before Update, because Update indexes
 * the label array by each cell's row and column. Each label shows the addition, element and
 * obstacle values for its cell, followed by the cell's coordinates. Lawnmower and clock elements
 * show the lawnmower's remaining count and the clock's subtype in place of hp.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheatItemCoord : MonoBehaviour
{
    public RectTransform root;
    public Text prototype;
    public Text[,] array;
    private void Awake()
    {

    }
	/// <summary>
	/// Rows go up from the anchor and columns go right. For example, r = 2 and c = 3 are placed at
	/// (3 * cGap, 2 * rGap).
	/// </summary>
	public void Init(float rGap,float cGap,int rCount,int cCount)
	{
        array = new Text[rCount, cCount];
        for (var r = 0; r < rCount; r++)
        {
            for (var c = 0; c < cCount; c++)
            {
                var t = Instantiate(prototype).GetComponent<Text>();
                t.text = r.ToString() + ":" + c.ToString();
                var rt = t.GetComponent<RectTransform>();
                rt.SetParent(root);
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.zero;
                // Both anchors are at the bottom-left corner of the root, and the z of -10 moves
                // each label toward the camera.
                rt.anchoredPosition3D = new Vector3(c * cGap, r * rGap, -10);
                array[r, c] = t;
            }
        }
        // The prototype is hidden only after all labels have been cloned from it, so the clones
        // stay active.
        prototype.gameObject.SetActive(false);

    }
    private void Update()
    {
        if (LevelController.Current == null)
            return;
        if (LevelController.Current.currGridView == null)
            return;
        // Each of these guards skips the frame while no level, grid view or model exists.
        if (LevelController.Current.currGridView.model == null)
            return;
        var cells = LevelController.Current.currGridView.model.cells;
        foreach (var list in cells)
        {
            foreach (var cell in list)
            {
                if (cell == null)
                    continue;
                // Shaft cells are skipped, so their labels keep their last text.
                if (cell.isShaft)
                    continue;
                // For example, a cell with addition hp 0, element hp 2 and obstacle hp 1 at row 4,
                // column 5 shows "0:2:1" on one line and "4:5" on the next.
                array[cell.row, cell.col].text = $"{AdditionHp(cell)}:{ElementHp(cell)}:{ObstacleHp(cell)}\n{cell.row}:{cell.col}";
            }
        }
    }

    private int AdditionHp(CellModel cell)
    {
        if (cell != null && cell.addition != null)
        {
            return cell.addition.hp;
        }
        return 0;
    }

    private int ElementHp(CellModel cell)
    {
        if (cell != null && cell.element != null)
        {
            if (cell.element.type == ElementType.Lawnmower)
            {
                var element = LevelController.Current.currGridView.GetElement(cell.element);
                if (element is ElementLawnmower)
                {
                    var ele = (ElementLawnmower)element;
                    // For example, a target count of 10 with 3 done shows 7.
                    return ele.targetCount - ele.currentCount;
                }
            }
            else if (cell.element.type == ElementType.Clock)
            {
                return cell.element.subType;
            }
            return cell.element.hp;
        }
        return 0;
    }

    private int ObstacleHp(CellModel cell)
    {
        if (cell != null && cell.obstacle != null)
        {
            return cell.obstacle.hp;
        }
        return 0;
    }
}
