using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The moves left on the level's top bar. When moves are added, StartUpdateMovesAnim counts the
/// shown number up to the new total, one move every countInterval seconds.
/// </summary>
public class TopBarMovesPanel : MonoBehaviour
{
    [SerializeField]
    private Text _movesText;
    public float countInterval = 0.05f;

    private int _shown;
    private int _target;
    private float _timer;

    public void SetMoves(int moves)
    {
        _shown = moves;
        _target = moves;
        Show(moves);
    }

    public void StartUpdateMovesAnim(int moves)
    {
        _target = moves;
        _timer = 0f;
    }

    private void Update()
    {
        if (_shown == _target)
        {
            return;
        }
        _timer += Time.deltaTime;
        while (_timer >= countInterval && _shown != _target)
        {
            _timer -= countInterval;
            _shown += _shown < _target ? 1 : -1;
        }
        Show(_shown);
    }

    private void Show(int moves)
    {
        if (_movesText != null)
        {
            _movesText.text = moves.ToString();
        }
    }
}
