/*
 * Places an addition view on the current grid for a model, refreshes its HP display, and finishes
 * on the first Update after Start. If the incoming model differs from the previous one, the old
 * view is destroyed and a new one is created. Otherwise the existing view is reused.
 */
using UnityEngine;

public class AddAdditionCmd : BaseCommand
{
    private AdditionModel _addition;
    private AdditionModel _oldAddition;

    public AddAdditionCmd(AdditionModel addition, int hp, AdditionModel oldAddition)
    {
        _addition = addition;
        _oldAddition = oldAddition;
    }

    public override void Start()
    {
        base.Start();
        Grid gridView = LevelController.Current.currGridView;
        Addition view = null;
        // The models are compared with ==, so a null old model with a non-null new model counts as
        // a new addition.
        bool isNewAddition = !(_addition == _oldAddition);
        if (isNewAddition)
        {
            if (_oldAddition != null)
            {
                // 清除旧的
                Addition oldAddition = gridView.GetAddition(_oldAddition);
                gridView.DestroyItem(oldAddition, true);
            }

            view = AssetUtility.CreateAddition(_addition, true);
            gridView.AddItem(view);

        }
        else
        {
            // view 已经创建，不需要调用addAddition() 方法
            view = gridView.GetAddition(_addition);
        }

        view.OnHPChange();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }

    protected override void Done()
    {
        base.Done();
    }

    public override string ToString()
    {
        return "AddAdditionCmd";
    }
}
