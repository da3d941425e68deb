/*
 * Cutscene event that pauses every ParticleSystem on the actor, then each one on its descendants;
 * no Reverse is overridden here, so playing backwards does not resume them.
 */
using UnityEngine;

namespace CinemaDirector
{

    [CutsceneItem("Particle System", "Pause", CutsceneItemGenre.ActorItem)]
    public class PauseParticleSystemEvent : CinemaActorEvent
    {
        public override void Trigger(GameObject actor)
        {
            if (actor != null)
            {
                ParticleSystem[] particles = actor.GetComponents<ParticleSystem>();
                
                foreach (ParticleSystem particle in particles)
                {
                    particle.Pause();
                }

                // GetComponentsInChildren also returns the actor's own systems, so those are
                // paused a second time.
                particles = actor.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem particle in particles)
                {
                    particle.Pause();
                }
            }
        }
    }
}
