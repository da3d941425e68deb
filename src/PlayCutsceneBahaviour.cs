/*
 * Queued behaviour that plays a CinemaDirector cutscene and reports done once the cutscene's
 * CutsceneFinished event fires.
 */
using UnityEngine;
using CinemaDirector;

public class PlayCutsceneBahaviour : IBehaviour
{
    private Cutscene _cutscene;
    private bool _isDone;

    public PlayCutsceneBahaviour(Cutscene cutscene)
    {
        _cutscene = cutscene;
    }

    public void Execute()
    {
        _cutscene.Play();
        // Reset after Play so that a repeated Execute waits for the next finish; the handler is
        // added again on every Execute.
        _isDone = false;
        _cutscene.CutsceneFinished += new CutsceneHandler(CutsceneFinishedHandler);
    }

    public void Interrupt()
    {
        // Stopping does not set _isDone here; IsDone turns true only through
        // CutsceneFinishedHandler.
        _cutscene.Stop();
    }

    public bool IsDone()
    {
        return _isDone;
    }

    void CutsceneFinishedHandler(object sender, CutsceneEventArgs e)
    {
        _isDone = true;
    }
}
