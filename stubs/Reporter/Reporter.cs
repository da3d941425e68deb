// Stands in for the in-game log viewer's Reporter component, whose window ReporterGUI draws from
// OnGUI. Nothing is drawn here (there is no screen), and the log itself goes to standard output
// through Debug, so the window has nothing of its own to show.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
