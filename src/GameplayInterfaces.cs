/// <summary>
/// Declares a behaviour that is run, can be interrupted and is polled with IsDone, and a
/// prioritised element-generation condition.
/// </summary>
public interface IBehaviour
{
	void Execute();
	void Interrupt();
	bool IsDone();
}

public interface IGenerateCondition
{
	bool Setup(bool startDone, bool basedOnSwap);
	bool IsConditionMet();
	ElementPrototype GenerateElementPrototype(GridPosition pos);
	int GetPriority();
	void OnDestroy();
}
